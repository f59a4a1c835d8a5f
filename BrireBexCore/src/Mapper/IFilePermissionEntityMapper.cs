using BrireBex.Core.Entity;

namespace BrireBex.Core.Mapper;

/// <summary>
/// Parses permission JSON into one entity or a list.
/// </summary>
public interface IFilePermissionEntityMapper
{
    public FilePermissionEntity MapSingle(string jsonContent);
    public List<FilePermissionEntity> MapMultiple(string jsonContent);
}

/// <summary>
/// The permission mapper of one drive type.
/// </summary>
public interface IFilePermissionEntityMapper<T> : IFilePermissionEntityMapper where T : IDriveType
{
}
