/*
 * Compares a selected name with a target name, ignoring case. A match yields true, and a mismatch
 * yields null rather than false, as do fewer than two bound strings.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;

namespace BRADENOR.Converters;
public class NavigationContentConverter : IMultiValueConverter
{
    /// <summary>
    /// Boxed once, so every match returns the same object instead of boxing a new one.
    /// </summary>
    private static readonly object s_active = true;

    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (values.Count >= 2 &&
            values[0] is string selected &&
            values[1] is string target)
        {
            if (!selected.Equals(target, StringComparison.OrdinalIgnoreCase ))
                return null;
            return s_active;
        }
        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException("ConvertBack is not supported.");
    }
}
