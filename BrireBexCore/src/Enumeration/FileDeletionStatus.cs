/*
 * Outcome of a file deletion: no access, success, or error.
 */
namespace BrireBex.Core.Enumeration;

public enum FileDeletionStatus
{
    NoAccess,
    Ok,
    Error
}
