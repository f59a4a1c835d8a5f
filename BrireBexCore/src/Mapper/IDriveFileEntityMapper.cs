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

/// <summary>
/// The drive-file mapper of one drive type.
/// </summary>
public interface IDriveFileEntityMapper<T> : IDriveFileEntityMapper where T : IDriveType
{
}
