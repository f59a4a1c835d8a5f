/*
 * Reports as a boolean whether the selected name equals the target name, ignoring case. Fewer than
 * two values or non-string values give false, and conversion back throws.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;

namespace BRADENOR.Converters;
public class NavigationConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (values.Count >= 2 &&
            values[0] is string selected &&
            values[1] is string target)
        {
            // For example, "Files" and "FILES" count as equal.
            return selected.Equals(target, StringComparison.OrdinalIgnoreCase);
        }
        return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException("ConvertBack is not supported.");
    }
}
