using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

/// <summary>
/// Width of a menu button: the expanded menu width (180) when the menu is expanded, the folded
/// width (70) otherwise, the two widths MainWindowViewModel.changeExpanded gives the menu.
/// </summary>
public class MenuButtonsWidthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isExpanded && isExpanded)
            return 180d;
        return 70d;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
