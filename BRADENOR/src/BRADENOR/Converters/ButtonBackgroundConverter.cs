/*
 * Returns a shared white brush when two bound strings match ignoring case, and null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BRADENOR.Converters;

public class ButtonBackgroundConverter : IMultiValueConverter
{
    private static readonly IBrush SelectedBrush = new SolidColorBrush(Colors.White);

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // The binding must supply exactly two values. A third value, a non-string or a null fails
        // the test, while "Home" and "home" match.
        if (values.Count == 2
            && values[0] is string current
            && values[1] is string selected
            && current.Equals(selected, StringComparison.OrdinalIgnoreCase))
        {
            return SelectedBrush;
        }
        return null;
    }

    public object ConvertBack(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
