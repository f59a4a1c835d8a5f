using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Avalonia.Data;

namespace Core;

/// <summary>
/// Checks what the user types as a path, a file or folder name, or an e-mail address; a value that
/// fails throws DataValidationException.
/// </summary>
public class PathValidator
{
    /// <summary>An e-mail address: a local part, "@", and a domain with a dot.</summary>
    public static readonly Regex namePattern = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Puts the path in the platform's form: its separators, no trailing separator (except a
    /// root). Characters no path may hold throw.
    /// </summary>
    public void NormalizePath(ref string value)
    {
        if (value == null || value.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            throw new DataValidationException(value);
        string normalized = value.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        string root = Path.GetPathRoot(normalized) ?? string.Empty;
        if (normalized.Length > root.Length)
            normalized = normalized.TrimEnd(Path.DirectorySeparatorChar);
        value = normalized;
    }

    /// <summary>A file or folder name: not blank, not "." or "..", no character a file name may not hold.</summary>
    public void ValidateName(string value)
    {
        if (string.IsNullOrWhiteSpace(value) || value == "." || value == ".." || value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            throw new DataValidationException(value);
    }
}
