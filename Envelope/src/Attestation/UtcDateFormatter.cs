using System;

namespace Attestation;

/// <summary>
/// Fixed-format UTC timestamps for the messages.
/// </summary>
internal static class UtcDateFormatter
{
    /// <summary>Canonical UTC ISO 8601 with 3-decimal millisecond precision and trailing
    /// 'Z'.</summary>
    public static string FormatUtc(DateTimeOffset timestamp)
        => timestamp.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Parses an ISO 8601 timestamp in the invariant culture; a string without an
    /// explicit offset is taken as UTC.</summary>
    public static bool TryParseUtc(string value, out DateTimeOffset timestamp)
        => DateTimeOffset.TryParse(value, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AssumeUniversal, out timestamp);
}
