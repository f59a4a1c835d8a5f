/*
 * Builds a default array of four scope strings and a full array that adds a fifth; the defaults
 * must be declared first.
 */
using App.Resources;

namespace DriveSpaceAccess;

public static class AuthScopes
{
    public static readonly string[] DefaultScopes =
    [
        StringTable.GetString74(),
        StringTable.GetString75(),
        StringTable.GetString76(),
        StringTable.GetString77()
    ];

    public static readonly string[] AllScopes =
    [
        ..DefaultScopes,
        StringTable.GetString78()
    ];
}
