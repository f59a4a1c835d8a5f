/*
 * Picks one of sixteen fixed brushes for a name by hashing its characters, so the same name always
 * gets the same brush. Null, empty or whitespace names get the first brush.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace BRADENOR.Converters;

public class ContactColorConverter : IValueConverter
{
    private static readonly IBrush[] Brushes =
    {
        new SolidColorBrush(Color.Parse("#E57373")),
        new SolidColorBrush(Color.Parse("#F06292")),
        new SolidColorBrush(Color.Parse("#BA68C8")),
        new SolidColorBrush(Color.Parse("#9575CD")),
        new SolidColorBrush(Color.Parse("#7986CB")),
        new SolidColorBrush(Color.Parse("#64B5F6")),
        new SolidColorBrush(Color.Parse("#4FC3F7")),
        new SolidColorBrush(Color.Parse("#4DD0E1")),
        new SolidColorBrush(Color.Parse("#4DB6AC")),
        new SolidColorBrush(Color.Parse("#81C784")),
        new SolidColorBrush(Color.Parse("#AED581")),
        new SolidColorBrush(Color.Parse("#FF8A65")),
        new SolidColorBrush(Color.Parse("#A1887F")),
        new SolidColorBrush(Color.Parse("#90A4AE")),
        new SolidColorBrush(Color.Parse("#FFB74D")),
        new SolidColorBrush(Color.Parse("#FFD54F"))
    };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The hash is never negative, so the index stays in 0..15; a hash of 37 gives 37 % 16 = 5,
        // the sixth brush.
        if (value is string name && !string.IsNullOrWhiteSpace(name))
            return Brushes[StableHash(name) % Brushes.Length];
        return Brushes[0];
    }

    /// <summary>
    /// Starts from a fixed seed, then for each char XORs it in and multiplies by a fixed constant
    /// with 32-bit unsigned wraparound. Unlike string.GetHashCode, the result does not change
    /// between processes.
    /// </summary>
    private static int StableHash(string value)
    {
        uint hash = 2166136261u;
        foreach (char character in value)
        {
            hash ^= character;
            hash *= 16777619u;
        }
        // Masking with int.MaxValue clears the sign bit that the cast to int may set.
        return (int)hash & int.MaxValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
