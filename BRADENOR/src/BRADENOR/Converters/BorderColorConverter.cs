/*
 * Returns the hover brush for true, and the default brush for false, null or any non-bool. Both
 * brushes are static and shared by every instance.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BRADENOR.Converters;

public class BorderColorConverter : IValueConverter
{
    private static readonly IBrush HoverBrush = new SolidColorBrush(Color.Parse("#aaaaaa"));
    private static readonly IBrush DefaultBrush = new SolidColorBrush(Color.Parse("#D3D3D3"));

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isHovered && isHovered)
            return HoverBrush;
        return DefaultBrush;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
