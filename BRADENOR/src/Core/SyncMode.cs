/*
 * Lists the two sync modes: Full and Incremental.
 */
namespace Core;

public enum SyncMode
{
    Full,
    Incremental
}
