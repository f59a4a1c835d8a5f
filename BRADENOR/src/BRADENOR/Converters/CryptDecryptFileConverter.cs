/*
 * Returns the base converter's accepted-extension result, unboxing it to bool and boxing it again
 * with the same value.
 */
using System;
using System.Globalization;

namespace BRADENOR.Converters;

public class CryptDecryptFileConverter : SelsaviaFileConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((bool)base.Convert(value, targetType, parameter, culture))
            return true;
        return false;
    }
}
