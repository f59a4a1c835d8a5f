/*
 * Nests a flat item list into trees by ParentId and returns only the items whose parent is absent.
 * Example: A (Id 1), B (ParentId 1) and C (ParentId 9) give [A, C], with B in A.Childrens.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper
{
    public class DriveFileEntityChildrensMapper : IDriveFileEntityChildrensMapper
    {
        public List<DriveFileEntity> MapMultiple(List<DriveFileEntity> driveFiles)
        {
            // Removing from this copy rather than from driveFiles keeps both loops' enumeration
            // valid.
            List<DriveFileEntity> builders = new List<DriveFileEntity>(driveFiles);

            foreach (var parentItem in driveFiles)
            {
                foreach (var childItem in driveFiles)
                {
                    if (childItem.ParentId == parentItem.Id)
                    {
                        parentItem.Childrens.Add(childItem);
                        builders.Remove(childItem);
                    }
                }
            }

            return builders;
        }
    }
}
