using BrireBex.Core.Entity;

namespace Auth
{
    /// <summary>
    /// Marker of the Microsoft Graph drives (OneDrive and the drive spaces of sites).
    /// </summary>
    public interface IOneDriveDriveType : IDriveType
    {
    }
}
