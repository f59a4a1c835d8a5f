using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Net;

namespace SELSAVIA.NextcloudGateway;

// Serves Nuage files to Nextcloud clients over loopback. An upload is staged locally and then
// written through to Nuage.
public sealed class NextcloudGateway : IAsyncDisposable
{
    private readonly GatewayOptions _options;
    private readonly AppPasswords _appPasswords;
    private readonly GatewayWorkspace _workspace;
    private readonly GatewayRequestHandler _handler;

    private WebApplication? _app;

    public NextcloudGateway(
        GatewayOptions options,
        IClientApproval approval,
        INuageRelay relay,
        IProtectedContent content,
        IGatewayGrantStore grants,
        ILogger<NextcloudGateway> logger)
    {
        _options = options;

        _appPasswords = new AppPasswords(grants);

        _workspace = new GatewayWorkspace(options.WorkingDirectory);

        var files = new NuageFiles(relay, content, _workspace, logger);

        _handler = new GatewayRequestHandler(options, approval, files, new LocalUploads(_workspace, files),
            _appPasswords, new LoginFlows(), logger);
    }

    public Uri Address => _handler.Address;

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Sweeps anything that an earlier stop did not remove before new uploads are staged.
        _workspace.Reset();

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();

        // The host logs nothing of its own.
        builder.Logging.ClearProviders();

        // Kestrel is set up in code, so the host binds only what ListenLocally sets.
        builder.WebHost.ConfigureKestrel(kestrel => ListenLocally(kestrel));

        _app = builder.Build();
        _app.Run(_handler.HandleAsync);

        await _app.StartAsync(cancellationToken);

        // First address only, since ListenLocally binds a single endpoint.
        string address = _app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
            .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>()!
            .Addresses.First();

        // The address is read back from the server, so it carries the port actually bound.
        _handler.Address = new Uri(address);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_app is not null)
        {
            await _app.StopAsync(cancellationToken);
        }

        // Nothing staged is left behind. Anything an earlier removal missed is swept on the next
        // start.
        _workspace.Remove();
    }

    // Signing an account out revokes every app password that was issued to it. The others keep
    // working.
    public void Revoke(string accountId) => _appPasswords.Revoke(accountId);

    public async ValueTask DisposeAsync()
    {
        if (_app is not null)
        {
            await _app.DisposeAsync();
        }
    }

    private void ListenLocally(KestrelServerOptions kestrel)
    {
        // Loopback only: the gateway speaks for one person on this machine and is never reachable from
        // across the network.
        kestrel.Listen(IPAddress.Loopback, _options.Port);
        kestrel.AddServerHeader = false;
        // No body size limit, since whole files and chunks are streamed through; disk space is the
        // only bound.
        kestrel.Limits.MaxRequestBodySize = null;
    }
}
