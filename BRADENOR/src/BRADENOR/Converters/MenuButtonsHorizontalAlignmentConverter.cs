using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Layout;

namespace BRADENOR.Converters;

/// <summary>
/// An expanded menu lines its icon and title up on the left; a folded one centres the icon.
/// </summary>
public class MenuButtonsHorizontalAlignmentConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isExpanded && isExpanded)
            return HorizontalAlignment.Left;
        return HorizontalAlignment.Center;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
