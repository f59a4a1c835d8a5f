using Avalonia.Controls.Primitives;
using BRADENOR.Models;

namespace Core;

/// <summary>
/// Asks every part to drop what the signed-in session holds. IsInactive tells a reset caused by
/// inactivity (the session is only locked) from a sign-out.
/// </summary>
public class CacheResetMessage
{
    public CacheResetMessage(bool isInactive)
    {
        IsInactive = isInactive;
    }

    public bool IsInactive { get; }
}

/// <summary>
/// Closes the open drop-downs and popups; with true the file list is read again.
/// </summary>
public class CloseDropDownMessage
{
    private readonly bool _shouldRefresh;

    public CloseDropDownMessage(bool shouldRefresh)
    {
        _shouldRefresh = shouldRefresh;
    }

    public bool ShouldRefresh() => _shouldRefresh;
}

/// <summary>
/// The server refused the account's certificate, or the account has none: the user is asked to
/// certify it. The message tells why.
/// </summary>
public class AccountCertificationRequiredEvent
{
    private readonly string _message;

    public AccountCertificationRequiredEvent(string message)
    {
        _message = message;
    }

    public string GetMessage() => _message;
}

/// <summary>A certificate was added to the profile: keys and groups are read again.</summary>
public class CertificateAdded
{
}

/// <summary>The certificate request was sent.</summary>
public class CertificateRequestSent
{
}

/// <summary>The broker connection failed or was lost.</summary>
public class BrokerConnectionLost
{
}

/// <summary>The contacts were imported.</summary>
public class FlagHolder
{
}

/// <summary>The user asks to change the password.</summary>
public class ChangePasswordRequested
{
}

/// <summary>The user asks to add an account.</summary>
public class AddAccountRequested
{
}

/// <summary>The user asks to export the account to another device over the bridge.</summary>
public class BridgeExportRequestedMessage
{
}

/// <summary>Shows the delete confirmation popup.</summary>
public class DeletePopupShowEvent
{
}

/// <summary>Shows (true) or hides (false) the delete confirmation popup.</summary>
public class EnabledHolder
{
    private readonly bool _enabled;

    public EnabledHolder(bool enabled)
    {
        _enabled = enabled;
    }

    public bool GetEnabled() => _enabled;
}

/// <summary>Signs the user out of one drive connection.</summary>
public class UserLogoutRequestedMessage
{
    public UserLogoutRequestedMessage(UserConnection user)
    {
        User = user;
    }

    public UserConnection User { get; }
}

/// <summary>A permission button of the sharing view was chosen.</summary>
public class PermissionSelectedMessage
{
    private readonly ToggleButton _button;

    private readonly string _summary;

    public PermissionSelectedMessage(ToggleButton button, string summary = null)
    {
        _button = button;
        _summary = summary;
    }

    public ToggleButton Button() => _button;

    /// <summary>The text that sums up the permission chosen.</summary>
    public string Summary() => _summary;
}

/// <summary>Thrown when a file key cannot be asked for because the account cannot authenticate.</summary>
public class ConfigurationException : System.Exception
{
}

/// <summary>An object that carries one drive file (DriveFileEventArgs).</summary>
public interface IDriveFileHolder
{
    BrireBex.Core.Entity.DriveFileEntity File { get; }
}
