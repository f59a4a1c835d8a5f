/*
 * Turns a full name into one or two uppercase initials. Null, blank or non-string input gives a
 * question mark.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BRADENOR.Converters;

public class InitialsConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string fullName && !string.IsNullOrWhiteSpace(fullName))
        {
            // The split is on spaces only. "jean pierre dupont" gives "JP" from its first two
            // words, "alice" gives "AL" from its first two letters, and a one-letter name gives
            // that letter alone.
            var parts = fullName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length >= 2)
            {
                return $"{char.ToUpper(parts[0][0])}{char.ToUpper(parts[1][0])}";
            }
            else if (parts.Length == 1 && parts[0].Length >= 2)
            {
                return $"{char.ToUpper(parts[0][0])}{char.ToUpper(parts[0][1])}";
            }
            else if (parts.Length == 1)
            {
                return $"{char.ToUpper(parts[0][0])}";
            }
        }

        return "?";
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
