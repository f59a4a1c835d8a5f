using System.IO.Compression;
using System.Text;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using GoogleDrive;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests.Google;

/// <summary>
/// Google Drive jobs through GoogleDriveClient against the stand-in, signed in with the browser
/// launcher and the loopback callback.
/// </summary>
public class GoogleDriveTests(GoogleStandIn standIn) : IClassFixture<GoogleStandIn>
{
    /// <summary>
    /// One signed-in client shared by the whole class, so each test makes its own distinctly named
    /// folders to keep listings apart.
    /// </summary>
    private readonly GoogleDriveClient client = standIn.Client;

    private static MemoryStream Text(string s) => new(Encoding.UTF8.GetBytes(s));

    private static async Task<string> ReadAll(Stream s)
    {
        using var reader = new StreamReader(s);
        return await reader.ReadToEndAsync();
    }

    private Task<DriveFileEntity> Upload(string name, string text, string? parentId = null) =>
        client.CreateFileAsync(Text(text), name, parentId);

    [Fact]
    public async Task SignIn_ThenLogout()
    {
        // A separate client and token storage, so signing in and logging out leave the shared
        // client untouched.
        var (fresh, storage) = standIn.NewClient();

        var connection = await fresh.GetUserInformationsAsync();

        // Sign-in must store exactly one token.
        var token = Assert.Single(await storage.FetchAllAccessTokens())!;
        Assert.Equal("drive.user@example.com", connection.Login);
        Assert.Equal(IGoogleDrive.GoogleDriveName, connection.Provider);
        Assert.Equal(IGoogleDrive.GoogleDriveName, token.Provider);
        Assert.Equal("drive.user@example.com", token.Email);
        Assert.False(string.IsNullOrEmpty(token.AccountId));
        Assert.NotNull(token.RefreshToken);

        Assert.True(await fresh.LogoutUserAsync());
        Assert.Empty(await storage.FetchAllAccessTokens());
        // The token was revoked at the service as well.
        await Assert.ThrowsAnyAsync<Exception>(() => fresh.GetUserInformationsWithStockedToken(token));
    }

    [Fact]
    public async Task CreateFolder_Upload_ListTree()
    {
        var folder = await client.CreateDriveFolderAsync("Tree", null);
        // Only the last path segment is kept as the name: "dir/tree.txt" becomes "tree.txt".
        var file = await Upload("dir/tree.txt", "leaf", folder.Id);

        Assert.True(folder.IsFolder);
        Assert.Equal("tree.txt", file.Name);
        Assert.Equal(folder.Id, file.ParentId);
        Assert.Equal("drive.user@example.com", file.OwnerMail);
        var top = await client.GetDriveDatasAsync();
        Assert.Contains(top, f => f.Id == folder.Id && f.IsFolder);
        // The top listing holds only root items, not the contents of folders.
        Assert.DoesNotContain(top, f => f.Id == file.Id);
        Assert.Equal("tree.txt", Assert.Single(await client.GetDriveFolderAsync(folder.Id)).Name);
    }

    [Fact]
    public async Task Upload_ThroughWriter_DownloadsWrittenBytes()
    {
        // The writer wraps the upload stream, so the stored bytes are the compressed form.
        // leaveOpen lets disposing the GZip stream finish it without closing the upload.
        var file = await client.CreateFileAsync(Text("secret text"), "packed.bin", null,
            s => new GZipStream(s, CompressionLevel.Fastest, leaveOpen: true));

        await using var content = await client.GetFileContentAsync(file.Id);
        Assert.Equal("secret text", await ReadAll(new GZipStream(content, CompressionMode.Decompress)));
    }

    [Fact]
    public async Task UpdateFile_ReplacesContent()
    {
        var file = await Upload("update.txt", "old");

        // An update keeps the file's id.
        var updated = await client.UpdateFileAsync(Text("new"), file);

        Assert.Equal(file.Id, updated.Id);
        Assert.Equal("new", await ReadAll(await client.GetFileContentAsync(file.Id)));
    }

    [Fact]
    public async Task Rename_IsSeenInTheFolder()
    {
        var folder = await client.CreateDriveFolderAsync("Rename", null);
        var file = await Upload("before.txt", "x", folder.Id);

        // As on upload, only the last segment of the new name is kept.
        Assert.Equal(FileRenameStatus.Ok, await client.RenameFileAsync("sub/after.txt", file.Id));
        Assert.Equal("after.txt", Assert.Single(await client.GetDriveFolderAsync(folder.Id)).Name);
    }

    [Fact]
    public async Task Move_ChangesTheParent()
    {
        var from = await client.CreateDriveFolderAsync("From", null);
        var to = await client.CreateDriveFolderAsync("To", null);
        var file = await Upload("moved.txt", "x", from.Id);

        var moved = await client.MoveFileAsync(file, to.Id);

        Assert.Equal(to.Id, moved.ParentId);
        Assert.Empty(await client.GetDriveFolderAsync(from.Id));
        Assert.Equal(file.Id, Assert.Single(await client.GetDriveFolderAsync(to.Id)).Id);
    }

    [Fact]
    public async Task Delete_TrashesAndRenameRestores()
    {
        var folder = await client.CreateDriveFolderAsync("Trash", null);
        var file = await Upload("gone.txt", "x", folder.Id);

        // Deletion trashes the file: it leaves the listing, but its id still works, and renaming
        // brings it back into the folder.
        Assert.Equal(FileDeletionStatus.Ok, await client.DeleteFileAsync(file));
        Assert.Empty(await client.GetDriveFolderAsync(folder.Id));

        Assert.Equal(FileRenameStatus.Ok, await client.RenameFileAsync("back.txt", file.Id));
        Assert.Equal("back.txt", Assert.Single(await client.GetDriveFolderAsync(folder.Id)).Name);
    }

    [Fact]
    public async Task Share_UpdateRole_Revoke()
    {
        var file = await Upload("shared.txt", "x");

        await client.ShareFileAsync(file, "friend@example.com", true);
        var shared = (await client.GetPermissionsAsync(file)).Single(p => p.Email == "friend@example.com");
        // true grants "writer"; false below lowers the same permission to "reader".
        Assert.Equal("writer", shared.Roles);
        Assert.Contains("writer", await client.GetUserPermissionEmail(file, "friend@example.com"));

        await client.UpdateFilePermissionAsync(file, shared.Id, false);
        Assert.Equal("reader", (await client.GetPermissionsAsync(file)).Single(p => p.Id == shared.Id).Roles);

        await client.RevokeFileAccessAsync(file, shared.Id);
        Assert.DoesNotContain(await client.GetPermissionsAsync(file), p => p.Email == "friend@example.com");
    }

    // ---------------------------------------------------------------- faults

    [Fact]
    public async Task ExpiredToken_IsRefreshed_KeepingTheRefreshToken()
    {
        // Relies on the shared storage holding exactly one token, the class's signed-in account.
        var current = (await standIn.Storage.FetchAllAccessTokens()).Single()!;
        var expired = new AccessTokenEntity
        {
            AccessToken = current.AccessToken, RefreshToken = current.RefreshToken, AccountId = current.AccountId,
            Provider = current.Provider, Email = current.Email, ExpiresAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 10
        };

        var refreshed = await client.SetAccessToken(expired);

        Assert.NotEqual(current.AccessToken, refreshed.AccessToken);
        Assert.Equal(current.RefreshToken, refreshed.RefreshToken);
        Assert.True(refreshed.ExpiresAt > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        // The refreshed token is stored under the same account id.
        Assert.Equal(refreshed.AccessToken, (await standIn.Storage.FetchAccessToken(current.AccountId))!.AccessToken);
        Assert.Equal("drive.user@example.com", (await client.GetUserInformationsAsync()).Login);
    }

    [Fact]
    public async Task RefusedRefresh_Throws()
    {
        var (fresh, _) = standIn.NewClient();
        // ExpiresAt 1 is always past, and the refresh token is unknown, so the refusal must throw
        // instead of returning the old token.
        var expired = new AccessTokenEntity { AccessToken = "old", RefreshToken = "unknown", ExpiresAt = 1 };

        await Assert.ThrowsAnyAsync<Exception>(() => fresh.SetAccessToken(expired));
    }

    [Fact]
    public async Task MissingFile_RenameAndDelete_AreNoAccess()
    {
        // A missing id gives NoAccess statuses, while a missing folder below throws.
        Assert.Equal(FileRenameStatus.NoAccess, await client.RenameFileAsync("x.txt", "no-such-id"));
        Assert.Equal(FileDeletionStatus.NoAccess, await client.DeleteFileAsync("no-such-id"));
    }

    [Fact]
    public async Task MissingFolder_UploadAndListing_Throw()
    {
        await Assert.ThrowsAnyAsync<Exception>(() => Upload("lost.txt", "x", "no-such-folder"));
        await Assert.ThrowsAnyAsync<Exception>(() => client.GetDriveFolderAsync("no-such-folder"));
    }

    [Fact]
    public void FileMapper_DropsTrashedAndIncompleteItems_AndRejectsItemsWithoutLabels()
    {
        var mapper = new GoogleDriveFileMapper(NullLogger<GoogleDriveFileMapper>.Instance);
        const string item = "\"mimeType\":\"text/plain\",\"modifiedDate\":\"m\",\"createdDate\":\"c\",\"owners\":[{\"emailAddress\":\"o@example.com\"}]";

        // Item 2 is trashed and item 3 lacks dates and owners; both are dropped, not thrown on.
        var files = mapper.MapMultiple("{\"items\":[" +
            "{\"id\":\"1\",\"title\":\"kept\",\"labels\":{\"trashed\":false}," + item + "}," +
            "{\"id\":\"2\",\"title\":\"trashed\",\"labels\":{\"trashed\":true}," + item + "}," +
            "{\"id\":\"3\",\"title\":\"no dates\",\"labels\":{\"trashed\":false},\"mimeType\":\"text/plain\"}]}");

        Assert.Equal("kept", Assert.Single(files).Name);
        // An item with no labels throws instead of being skipped.
        Assert.ThrowsAny<Exception>(() => mapper.MapMultiple("{\"items\":[{\"id\":\"4\",\"title\":\"t\"," + item + "}]}"));
    }

    [Fact]
    public void PermissionMapper_SkipsMalformedEntries()
    {
        var mapper = new GoogleFilePermissionMapper(NullLogger<GoogleFilePermissionMapper>.Instance);

        // Non-object entries are skipped, but a top-level array in place of an object with items
        // throws.
        var permissions = mapper.MapMultiple("{\"items\":[\"junk\",{\"id\":\"7\",\"role\":\"reader\",\"emailAddress\":\"a@example.com\"}]}");

        Assert.Equal("a@example.com", Assert.Single(permissions).Email);
        Assert.ThrowsAny<Exception>(() => mapper.MapMultiple("[]"));
    }
}
