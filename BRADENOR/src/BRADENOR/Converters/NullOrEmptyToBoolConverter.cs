using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

/// <summary>
/// True when the value is a non-empty string, so a text shows only when it has something to say.
/// </summary>
public class NullOrEmptyToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is string text && !string.IsNullOrEmpty(text);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
