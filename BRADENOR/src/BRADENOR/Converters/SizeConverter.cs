/*
 * Formats a byte count as size text in 1024-based units, up to To. Text that already contains a
 * space passes through unchanged, while null or unparsable input gives an empty string.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BRADENOR.Converters;

public class SizeConverter : IValueConverter
{
    private static readonly string[] Sizes = { "o", "Ko", "Mo", "Go", "To" };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return "";

        string valueString = value.ToString();
        if (valueString.IndexOf(' ') > -1)
            return valueString;

        if (long.TryParse(valueString, out long numberBytes))
        {
            if (numberBytes == 0)
                return "0 o";

            double number = numberBytes;
            int i = 0;

            // Divides until the number is below 1024 or the largest unit is reached. For example,
            // 1536 becomes 1.5 at index 1 and shows as "1.5 Ko".
            while (number >= 1024 && i < Sizes.Length - 1)
            {
                number /= 1024;
                i++;
            }
            // A positive count under 1024 bytes shows as "1 Ko", so 500 gives "1 Ko". Negative
            // counts skip this step and keep the unit o.
            if (i == 0 && number > 0 && number < 1024)
                return "1 Ko";

            return string.Format("{0:0.##} {1}", number, Sizes[i]);
        }

        return "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
