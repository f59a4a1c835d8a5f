/*
 * Google is a project-wide alias for IGoogleDrive, which carries the drive type's name constant.
 */
global using Google = GoogleDrive.IGoogleDrive;
using BrireBex.Core.Entity;

namespace GoogleDrive {

    public interface IGoogleDrive : IDriveType {
        public const string GoogleDriveName = "GoogleDrive";
    }
}
