/*
 * Turns a boolean into a left offset: true gives 168, and false, null or any non-bool gives 58,
 * both as boxed ints.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

public class CanvasLeftConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isOn && isOn)
            return 168;
        return 58;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
