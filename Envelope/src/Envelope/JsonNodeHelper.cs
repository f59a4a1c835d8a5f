using System.Text.Json.Nodes;

namespace Envelope;

/// <summary>
/// Small JSON node helpers shared by the <see cref="AttestationIssuer"/> attestation parser.
/// A value is returned only when its node is a JSON value of the expected
/// type, so a wrongly-typed persisted field degrades to a clean null/mismatch
/// rather than an exception.
/// </summary>
internal static class JsonNodeHelper
{
    /// <summary>
    /// Gets the node's string value, or null when the node is missing or is
    /// not a JSON string value.
    /// </summary>
    public static string? GetString(JsonObject obj, string name)
    {
        // A number stored under the name gives null, not its text form.
        return obj[name] is JsonValue value && value.TryGetValue<string>(out string? s) ? s : null;
    }

    /// <summary>
    /// True when the node is a JSON number value equal to
    /// <paramref name="expected"/>; false when it is missing or another type.
    /// Deliberately never throws on a wrongly-typed value.
    /// </summary>
    public static bool HasIntValue(JsonObject obj, string name, int expected)
    {
        // A value that is a number but does not fit an int, or has a fraction, counts as a
        // mismatch.
        return obj[name] is JsonValue value && value.TryGetValue<int>(out int i) && i == expected;
    }
}
