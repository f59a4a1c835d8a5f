namespace BrireBex.Nuage;

/// <summary>
/// The names Nuage keeps protected content under: a file deposited into a protected space is
/// stored under its protected name, and a listing shows it again under its plain name.
/// </summary>
public static class NuageTools
{
    private const string ProtectedSuffix = ".nuage";

    /// <summary>The name a file written into a protected space is deposited under.</summary>
    public static string Protected(string path) => path + ProtectedSuffix;

    /// <summary>The plain name of a stored protected file, as a client is shown it.</summary>
    public static string Stored(string href) =>
        href.EndsWith(ProtectedSuffix, StringComparison.Ordinal) ? href[..^ProtectedSuffix.Length] : href;
}
