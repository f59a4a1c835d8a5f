using BrireBex.Core.Exceptions;

namespace BRADENOR.Services.Nuage;

/// <summary>
///     Exception thrown when a configured Nuage Plaform does not have an API.
/// </summary>
public class NuagePlatformWithoutApiException : ApimException
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="NuagePlatformWithoutApiException" />
    ///     class with a specified Platform.
    /// </summary>
    /// <param name="Platform">The platform name for which the exception occurred.</param>
    public NuagePlatformWithoutApiException(string Platform) : base($"The Nuage Plaform <{Platform}> doesn't have an API to be used !!! This is a broken Plaform !!!")
    {
        // The name is kept apart from the formatted message, so callers can read it without
        // parsing the text. A null argument is stored as null and shows as nothing inside the
        // angle brackets.
        _Platform = Platform;
    }

    /// <summary>
    /// Readonly and set only in the constructor, so GetPlatformName always returns the value the
    /// exception was created with.
    /// </summary>
    private readonly string _Platform;

    /// <summary>
    ///     Gets the Platform associated with this exception.
    /// </summary>
    public string GetPlatformName() => _Platform;
}

/// <summary>
///     Exception thrown when a Nuage platform client certificate is not registered.
/// </summary>
public class NuagePlatformNotPinnedException : ApimException
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="NuagePlatformNotPinnedException" />
    ///     Exception thrown when a Nuage platform client certificate is not registered.
    /// </summary>
    /// <param name="platform">The platform name for which the exception occurred.</param>
    public NuagePlatformNotPinnedException(string platform) : base($"The Nuage Plaform <{platform}> has no client certificate configured that we can use !!! This is a broken platform with no Certificate PIN !!!")
    {
        // The name is kept apart from the message so callers can tell which platform has no pinned
        // certificate without parsing the text.
        _platform = platform;
    }

    /// <summary>
    /// Readonly, so the reported platform cannot change after the exception is thrown.
    /// </summary>
    private readonly string _platform;

    /// <summary>
    ///     Gets the platform associated with this exception.
    /// </summary>
    public string GetPlatformName() => _platform;
}

/// <summary>
///     Exception thrown when a Nuage account client certificate is not registered.
/// </summary>
public class NuageAccountWithoutCertificateException : ApimException
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="NuageAccountWithoutCertificateException" />
    ///     Exception thrown when a Nuage account client certificate is not registered.
    /// </summary>
    /// <param name="accountName">The account name for which the exception occurred.</param>
    public NuageAccountWithoutCertificateException(string accountName) : base($"The Nuage account <{accountName}> has no client certificate configured that we can use !!! This is a broken account with no Certificate PIN !!!")
    {
        // This names an account, not a platform, so handlers can tell a bad account apart from a
        // bad platform.
        _accountName = accountName;
    }

    /// <summary>
    /// Readonly and set only here. GetAccountName returns exactly what the constructor was given.
    /// </summary>
    private readonly string _accountName;

    /// <summary>
    ///     Gets the account associated with this exception.
    /// </summary>
    public string GetAccountName() => _accountName;
}
