/*
 * Extends the drive file entity with a permission list that starts empty, never null.
 */
using BrireBex.Core.Entity;

namespace App.Caching
{
    public class DriveFileWithPermissions : DriveFileEntity
    {
        private IEnumerable<FilePermissionDetails> _permissions = new List<FilePermissionDetails>();

        public IEnumerable<FilePermissionDetails> Permissions { get => _permissions; set => _permissions = value; }
    }
}
