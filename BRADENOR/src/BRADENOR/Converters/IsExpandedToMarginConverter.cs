using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

/// <summary>
/// Indents a menu icon when the menu is expanded; a folded menu gives it no margin.
/// </summary>
public class IsExpandedToMarginConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isExpanded && isExpanded)
            return new Thickness(5, 0, 0, 0);
        return new Thickness(0);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
