using App.Drives;
using BrireBex.Core.Entity;
using Xunit;

namespace Tests.App;

public class TokenStorageTests
{
    [Fact]
    public async Task Tokens_AreKeptInTheProfileFolder_OnePerProviderAndAccount_UntilDeleted()
    {
        using var folder = new TempProfileFolder();
        var storage = new TokenStorage(folder);
        var local = new AccessTokenEntity { Provider = "Desktop", AccountId = "/data/docs", AccessToken = "/data/docs" };
        var drive = new AccessTokenEntity { Provider = "GoogleDrive", AccountId = "user-1", AccessToken = "first" };
        await storage.StoreAccessToken(local);
        await storage.StoreAccessToken(drive);
        // The same provider and account replaces the stored token, so two remain.
        await storage.StoreAccessToken(new AccessTokenEntity { Provider = "GoogleDrive", AccountId = "user-1", AccessToken = "refreshed" });

        var reread = new TokenStorage(folder);
        Assert.Equal(2, (await reread.GetAllTokensInTokenFile()).Count);
        Assert.Equal("refreshed", (await reread.FetchAccessToken("user-1"))!.AccessToken);
        Assert.Equal("/data/docs", (await reread.FetchAccessTokenByProvider("Desktop"))!.AccessToken);
        // filterLocal keeps only the Desktop token.
        Assert.Equal(["/data/docs"], (await reread.GetAllTokensInTokenFile(filterLocal: true)).Select(t => t.AccountId));

        Assert.True(await reread.DeleteAccessToken(drive));
        // Deleting a token that is no longer there gives false.
        Assert.False(await reread.DeleteAccessToken(drive));
        // A new storage reads the file, so the deletion must have been saved.
        Assert.Null(await new TokenStorage(folder).FetchAccessToken("user-1"));
        Assert.Single(await new TokenStorage(folder).FetchAllAccessTokens());
    }
}
