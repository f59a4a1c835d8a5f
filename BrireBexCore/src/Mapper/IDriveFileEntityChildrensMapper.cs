/*
 * Turns an already mapped list of drive files into another list.
 */
using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper;

public interface IDriveFileEntityChildrensMapper
{
    List<DriveFileEntity> MapMultiple(List<DriveFileEntity> driveFiles);
}
