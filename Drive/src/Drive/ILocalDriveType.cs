/*
 * Marks the local drive type used as the generic argument of the client and mapper.
 */
using BrireBex.Core.Entity;

namespace Drive
{
    public interface ILocalDriveType : IDriveType
    {
        public const string DesktopName = "Desktop";
    }
}
