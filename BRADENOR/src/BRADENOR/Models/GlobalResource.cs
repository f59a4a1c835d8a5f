namespace BRADENOR.Models;

/// <summary>
/// Fixed names of the program: its name, the update feed files per platform and the key that signs
/// the updates.
/// </summary>
public static class GlobalResource
{
    public const string AppName = "SELSAVIA";

    public const string AppCastWindowsUrl = "appcast-windows.xml";
    public const string AppCastMacOsUrl = "appcast-macos.xml";
    public const string AppCastLinuxUrl = "appcast-linux.xml";

    /// <summary>
    /// Base64 Ed25519 public key the update feed is signed with. None is known here, so the update
    /// check (SecurityMode.UseIfPossible) checks signatures only once one is set.
    /// </summary>
    public const string Ed25519PublicKey = "";

    /// <summary>Provider of tokens that are not carried over when an account is imported: the program's own API key.</summary>
    public const string DeliveryException = App.Drives.SELSAVIAProviderConstants.DefaultCYDAPIKey;
}
