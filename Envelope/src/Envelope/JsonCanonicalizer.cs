using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Envelope;

/// <summary>
/// Canonical JSON (RFC 8785) of an element, as UTF-8: object members sorted by name in UTF-16
/// code-unit order, no whitespace, only the required string escapes, numbers in shortest form.
/// Signatures and key ids are computed over this form, so both sides must produce it alike.
/// </summary>
internal static class JsonCanonicalizer
{
    public static byte[] Canonicalize(JsonElement element)
    {
        var builder = new StringBuilder();
        Write(builder, element);
        return Encoding.UTF8.GetBytes(builder.ToString());
    }

    private static void Write(StringBuilder builder, JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                builder.Append('{');
                string separator = "";
                // Ordinal comparison gives UTF-16 code-unit order; a culture-aware sort would
                // reorder names with non-ASCII characters. Duplicate names are all written, in
                // their original relative order, because OrderBy is stable.
                foreach (JsonProperty property in element.EnumerateObject().OrderBy(p => p.Name, StringComparer.Ordinal))
                {
                    builder.Append(separator);
                    WriteString(builder, property.Name);
                    builder.Append(':');
                    Write(builder, property.Value);
                    separator = ",";
                }
                builder.Append('}');
                break;
            case JsonValueKind.Array:
                builder.Append('[');
                separator = "";
                foreach (JsonElement item in element.EnumerateArray())
                {
                    builder.Append(separator);
                    Write(builder, item);
                    separator = ",";
                }
                builder.Append(']');
                break;
            case JsonValueKind.String:
                WriteString(builder, element.GetString());
                break;
            case JsonValueKind.Number:
                // Integers that fit in a long are written as digits, and everything else goes
                // through double. For example, 1.0 is not read as an Int64, but FormatDouble still
                // writes it as 1.
                builder.Append(element.TryGetInt64(out long integer)
                    ? integer.ToString(CultureInfo.InvariantCulture)
                    : FormatDouble(element.GetDouble()));
                break;
            case JsonValueKind.True:
                builder.Append("true");
                break;
            case JsonValueKind.False:
                builder.Append("false");
                break;
            // Null and any other kind, including Undefined, are written as null.
            default:
                builder.Append("null");
                break;
        }
    }

    /// <summary>
    /// Shortest round-trip digits; whole values below 1e21 without exponent, others with a
    /// lowercase exponent that has no leading zeros (1e+21, 1e-7).
    /// </summary>
    private static string FormatDouble(double value)
    {
        // For example, 1e20 is written as 100000000000000000000, while 1e21 falls through to the
        // "R" format.
        if (value == Math.Floor(value) && Math.Abs(value) < 1e21)
            return value.ToString("0", CultureInfo.InvariantCulture);
        string text = value.ToString("R", CultureInfo.InvariantCulture);
        int e = text.IndexOf('E');
        if (e < 0)
            return text;
        string exponent = text.Substring(e + 1);
        string sign = exponent.StartsWith('-') ? "-" : "+";
        // For example, "R" gives 1E-07, which becomes 1e-7, and 1E+21 becomes 1e+21.
        return text.Substring(0, e) + "e" + sign + exponent.TrimStart('+', '-').TrimStart('0');
    }

    private static void WriteString(StringBuilder builder, string value)
    {
        builder.Append('"');
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c < 0x20)
                        builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    else
                        builder.Append(c);
                    break;
            }
        }
        builder.Append('"');
    }
}
