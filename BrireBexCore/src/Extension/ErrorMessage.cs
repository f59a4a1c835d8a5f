namespace BrireBex.Core.Extension;

/// <summary>
/// Log message prefixes of the mappers.
/// </summary>
public static class ErrorMessage
{
    public static class FilePermission
    {
        public const string MappingError = "Cannot map a file permission: ";
    }
}
