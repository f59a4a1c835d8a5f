using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Drives;

/// <summary>Provider names the account side gives its own connections.</summary>
public static class SELSAVIAProviderConstants
{
    /// <summary>The connection that holds the user's contact card, not a drive.</summary>
    public const string Contact = "Contact";

    /// <summary>The connection to the program's own API; it is refreshed even offline.</summary>
    public const string DefaultCYDAPIKey = "CYDAPIKey";
}

public static class ApplicationConstants
{
    /// <summary>Name of the device key that protects the profile file.</summary>
    public const string CertificatePassPhrase = "CertificatePassPhrase";
}

public static class TaskSyncExtensions
{
    /// <summary>Blocks until the task ends, off the caller's context, and returns its result.</summary>
    public static T WaitForResult<T>(Task<T> task) => Task.Run(() => task).GetAwaiter().GetResult();
}

public static class DictionaryExtensions
{
    /// <summary>Adds the value under key unless the key is there already or the value is null.</summary>
    public static void AddIfAbsent(Dictionary<string, string> dictionary, string key, string? value)
    {
        if (value != null && !dictionary.ContainsKey(key))
            dictionary[key] = value;
    }
}
