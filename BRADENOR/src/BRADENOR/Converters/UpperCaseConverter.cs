/*
 * A binding converter that upper-cases only the first character of a non-empty string, so "drive"
 * becomes "Drive". A null, empty or non-string value gives the literal "ERROR CONVERTING".
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BRADENOR.Converters
{
    public class UpperCaseConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if(value != null)
            {

                if (value is string str && !string.IsNullOrEmpty(str))
                {
                    char[] chars = str.ToCharArray();
                    // char.ToUpper uses the current culture, not the culture argument passed to
                    // Convert.
                    chars[0] = char.ToUpper(chars[0]);

                    return new string(chars);
                }
            }
            return "ERROR CONVERTING";
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // The converter is one-way, so writing a value back through this binding throws.
            throw new NotSupportedException();
        }
    }
}
