/*
 * Reports whether the current attribute string equals the step string. It needs exactly two string
 * values and returns false otherwise.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;

namespace BRADENOR.Converters;

public class SaveKeyStepConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if(values.Count == 2)
        {
            if(values[0] is string currentAttribut && values[1] is string step)
            {
                // This Equals is ordinal and case-sensitive, so "Key" and "key" differ.
                return currentAttribut.Equals(step);
            }
        }

        return false;
    }

    public IList<object> ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
