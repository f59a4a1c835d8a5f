namespace BRADENOR.Services.Nuage;

/// <summary>
/// The settings of the Nextcloud gateway: the port it listens on, and the account's Nuage storage
/// that requests are relayed to, with the credentials they are relayed with.
/// </summary>
public sealed class NuageGatewaySettings
{
    /// <summary>The port the gateway listens on; 0 takes any free port.</summary>
    public int Port { get; set; } = 27380;

    /// <summary>The base address of the account's Nuage storage.</summary>
    public string StorageUrl { get; set; } = string.Empty;

    public string StorageLogin { get; set; } = string.Empty;

    public string StoragePassword { get; set; } = string.Empty;

    /// <summary>
    /// Read from NUAGE_GATEWAY_PORT, NUAGE_STORAGE_URL, NUAGE_STORAGE_LOGIN and
    /// NUAGE_STORAGE_PASSWORD; an unset value keeps its default.
    /// </summary>
    public static NuageGatewaySettings FromEnvironment()
    {
        NuageGatewaySettings settings = new();
        if (int.TryParse(Environment.GetEnvironmentVariable("NUAGE_GATEWAY_PORT"), out int port))
            settings.Port = port;
        settings.StorageUrl = Environment.GetEnvironmentVariable("NUAGE_STORAGE_URL") ?? settings.StorageUrl;
        settings.StorageLogin = Environment.GetEnvironmentVariable("NUAGE_STORAGE_LOGIN") ?? settings.StorageLogin;
        settings.StoragePassword = Environment.GetEnvironmentVariable("NUAGE_STORAGE_PASSWORD") ?? settings.StoragePassword;
        return settings;
    }
}
