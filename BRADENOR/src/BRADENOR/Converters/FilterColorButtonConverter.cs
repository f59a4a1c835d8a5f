/*
 * Picks the active brush only when the bound value is the boolean true. Null, false and
 * non-boolean values all get the default brush, and conversion back throws.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace BRADENOR.Converters;
public class FilterColorButtonConverter : IValueConverter
{
    /// <summary>
    /// Both brushes are static, so all instances and bindings share these two objects.
    /// </summary>
    private static readonly IBrush ActiveBrush = new SolidColorBrush(Color.Parse("#484848"), 1);
    private static readonly IBrush DefaultBrush = new SolidColorBrush(Color.Parse("#f3f4f6"), 1);

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isActive && isActive)
        {
            return ActiveBrush;
        }
        return DefaultBrush;
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
