using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace BRADENOR.Converters;

/// <summary>
/// Shows only the first word, cut to a maximum length, with " ..." added when text was dropped.
/// </summary>
public class FirstWordEllipsisConverter : IValueConverter
{
    private const int DefaultMaxLen = 15;
    private const string Ellipsis = " ...";

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string s || string.IsNullOrWhiteSpace(s))
            return string.Empty;

        // ConverterParameter : longueur max, défaut 15
        int max = parameter is int p && p > 0 ? p : DefaultMaxLen;

        ReadOnlySpan<char> span = s.AsSpan().TrimStart();

        // Premier mot = s'il y a un espace on le borne là, sinon toute la chaîne
        int i = span.IndexOf(' ');
        // The text was trimmed at the start, so a space can only appear after the first character.
        bool hasMore = i > 0;
        ReadOnlySpan<char> word = i > 0 ? span[..i] : span;

        // Tronquer sans allocation
        bool tooLong = word.Length > max;
        word = word[..(tooLong ? max : word.Length)];

        // Allocation unique du mot retourné
        string head = word.ToString();
        // With max 15, "Documents partagés" gives "Documents ...", and a 20-letter single word
        // gives its first 15 letters plus " ...".
        return hasMore || tooLong ? head + Ellipsis : head;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => BindingOperations.DoNothing;
}
