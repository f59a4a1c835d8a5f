using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using App.Configuration;
using App.Providers;
using BrireBex.Core.Provider;
using GoogleDrive;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.App;

/// <summary>The account and settings screens' calls into their services.</summary>
public class AccountSettingsTests
{
    [Fact]
    public void AnAccountWithoutCertificateHasNoDaysLeft()
    {
        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=me@example.org", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30.5));

        // UserArrayViewModel.checkCertificate reads -1 as "no certificate: show Verify account"
        Assert.Equal(-1, CertificateHelper.GetDaysUntilExpiry(null));
        // The certificate ends 30.5 days from now and 30 is expected, so the part day left is not
        // counted.
        Assert.Equal(30, CertificateHelper.GetDaysUntilExpiry(cert.ExportCertificatePem()));
    }

    /// <summary>
    /// Records each request id passed to RegisterAsync, so the test can see what VerifyAccountOwner
    /// sends.
    /// </summary>
    private sealed class Submitter : CsrService
    {
        public readonly List<Guid?> Sent = new();
        public Task RegisterAsync(Guid? requestId = null) { Sent.Add(requestId); return Task.CompletedTask; }
        public Task<bool> CheckRegistrationAsync(Guid? requestId) => Task.FromResult(true);
    }

    [Fact]
    public async Task VerifyAccountSendsTheCertificateRequest()
    {
        var submitter = new Submitter();
        Guid organization = Guid.NewGuid();

        // The cast reaches VerifyAccountOwner through CsrService, the type it is called on in the
        // app.
        await ((CsrService)submitter).VerifyAccountOwner(organization);

        // Exactly one registration, carrying the organization id as its request id.
        Assert.Equal([organization], submitter.Sent);
    }

    /// <summary>
    /// GetLicenseDataAsync returns the same dictionary that SetSettingAsync writes to, as one
    /// screen store would.
    /// </summary>
    private sealed class ScreenSettings(Dictionary<string, string> values) : CertificateLocator
    {
        public Task<Dictionary<string, string>> GetLicenseDataAsync() => Task.FromResult(values);
        public Task SetSettingAsync(string g, string? h) { values[g] = h!; return Task.CompletedTask; }
    }

    private sealed class Recorder : HttpMessageHandler
    {
        public string? Body;
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Keeps only the first request's body. Answering 400 makes the token exchange fail,
            // which is why the call below is expected to throw.
            Body ??= await request.Content!.ReadAsStringAsync(cancellationToken);
            return new HttpResponseMessage(HttpStatusCode.BadRequest);
        }
    }

    [Fact]
    public async Task GoogleSignInUsesTheClientIdSetOnTheSettingsScreen()
    {
        var recorder = new Recorder();
        var services = new ServiceCollection();
        services.AddLogging();
        CompositionRoot.AddServices(services, new());
        // Added after AddServices; the last registration of a service type is the one resolved, so
        // this replaces the app's own.
        services.AddSingleton<CertificateLocator>(new ScreenSettings(new() { ["CustomGoogleClientId"] = "id-from-screen" }));
        services.AddKeyedSingleton(IGoogleDrive.GoogleDriveName, new HttpClient(recorder));
        var provider = services.BuildServiceProvider().GetRequiredService<IAccessTokenManagerProvider<IGoogleDrive>>();

        await Assert.ThrowsAnyAsync<Exception>(() => provider.GetAccessTokenRequestor().AcquireAccessTokenAsync("code", "http://127.0.0.1:1/"));

        // The id set on the screen reaches the token request body as a value.
        Assert.Contains("=id-from-screen", recorder.Body);
    }
}
