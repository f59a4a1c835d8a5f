using System.Text.Json;
using App.Caching;
using BrireBex.Core.Entity;
using BrireBex.Core.TokenManager;
using Xunit;

namespace Tests.Nextcloud;

public class NextcloudRulesTests
{
    [Fact]
    public void ShareBitmaskMapsToAccessLevelsAndBack()
    {
        // Write or delete outranks read; share or admin bits alone give no access; non-numbers give none.
        Assert.Equal(FilePermissionEntity.ACCESS_WRITE, "31".ToAccessLevel());
        Assert.Equal(FilePermissionEntity.ACCESS_WRITE, ((int)(DriveOptions.Read | DriveOptions.Delete)).ToString().ToAccessLevel());
        Assert.Equal(FilePermissionEntity.ACCESS_READ, ((int)(DriveOptions.Read | DriveOptions.Share)).ToString().ToAccessLevel());
        Assert.Equal(FilePermissionEntity.ACCESS_NONE, ((int)(DriveOptions.Share | DriveOptions.Admin)).ToString().ToAccessLevel());
        Assert.Equal(FilePermissionEntity.ACCESS_NONE, "x".ToAccessLevel());

        // Write and read survive a round trip through the bitmask string. No access has no bitmask
        // and becomes "-1".
        Assert.Equal(FilePermissionEntity.ACCESS_WRITE, FilePermissionEntity.ACCESS_WRITE.GetFilePermission().ToAccessLevel());
        Assert.Equal(FilePermissionEntity.ACCESS_READ, FilePermissionEntity.ACCESS_READ.GetFilePermission().ToAccessLevel());
        Assert.Equal("-1", FilePermissionEntity.ACCESS_NONE.GetFilePermission());
    }

    [Fact]
    public void LoginFlowRepliesAreRead()
    {
        // The default serializer options match names case-sensitively, so these lower-case replies
        // are read only if the types name their JSON properties themselves.
        var start = JsonSerializer.Deserialize<LoginFlowResponse>(
            "{\"poll\":{\"token\":\"t1\",\"endpoint\":\"https://cloud.test/login/v2/poll\"},\"login\":\"https://cloud.test/login/v2/flow/x\"}");
        var done = JsonSerializer.Deserialize<LoginCredentials>(
            "{\"server\":\"https://cloud.test\",\"loginName\":\"alice\",\"appPassword\":\"pw\"}");

        Assert.Equal(("t1", "https://cloud.test/login/v2/poll", "https://cloud.test/login/v2/flow/x"), (start.Poll.Token, start.Poll.Endpoint, start.Login));
        Assert.Equal(("https://cloud.test", "alice", "pw"), (done.Server, done.LoginName, done.AppPassword));
    }

    [Fact]
    public async Task PreparingTheDriveSetsTheServerAddressForSignIn()
    {
        var tenant = new TenantUrlProvider();
        // Storage and requestor are null because preparing the drive touches only the tenant
        // provider.
        var tokens = new AccessTokenManager<INextcloudDrive>(new DriveTokenManagerProvider(new HttpClient(), null, tenant));
        var drive = new DriveDefinition(tokens, null, tenant);

        drive.PrepareDrive("https://cloud.test");
        // A second call with no address must keep the address set by the first.
        drive.PrepareDrive();

        Assert.Equal("https://cloud.test", await tenant.GetTenantUrl());
    }
}
