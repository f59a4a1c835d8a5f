/*
 * Google-specific FilePermissionEntity with no members beyond a constructor that calls the base.
 */
namespace GoogleDrive;

using BrireBex.Core.Entity;

public class GoogleFilePermission : FilePermissionEntity
{
    public GoogleFilePermission() : base()
    {
    }
}
