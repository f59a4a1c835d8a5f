using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper;

/// <summary>
/// Turns provider JSON into one drive-file entity or a list of them.
/// </summary>
public interface IDriveFileEntityMapper
{
    DriveFileEntity MapSingle(string jsonContent);

    List<DriveFileEntity> MapMultiple(string jsonContent);
}
