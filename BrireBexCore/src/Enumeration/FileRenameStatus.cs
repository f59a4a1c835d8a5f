/*
 * Outcome of a file rename: no access, success, or error.
 */
namespace BrireBex.Core.Enumeration;

public enum FileRenameStatus
{
    NoAccess,
    Ok,
    Error
}
