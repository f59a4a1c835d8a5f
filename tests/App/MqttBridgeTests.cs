using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using App.Configuration;
using App.Providers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.App;

/// <summary>
/// Debian's mosquitto on loopback, listening with TLS and asking each client for a certificate, as
/// the relay does: a CA made for the run signs the broker's and the client's certificates, and the
/// CA is trusted (current user's root store) for the run. The CA's revocation list is served on
/// loopback, where the broker's certificate points, since the client checks revocation.
/// </summary>
public sealed class TlsBroker : IDisposable
{
    /// <summary>
    /// Holds the certificates, key and broker config. Dispose deletes it.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("svc-mqtt-").FullName;
    private readonly X509Certificate2 _ca;
    private readonly HttpListener _crlServer = new();
    private Process? _process;

    public TlsBroker()
    {
        // The first path that exists. Start needs it to be non-null, so the tests check it before
        // starting.
        Executable = new[] { "/usr/sbin/mosquitto", "/usr/bin/mosquitto" }.FirstOrDefault(File.Exists);
        using var caKey = RSA.Create(2048);
        var caRequest = new CertificateRequest("CN=svc test CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Marks the certificate as a CA with no path length limit. The extension is critical.
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        // Allows both signatures the run needs: the certificates and the revocation list.
        caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        _ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(2));

        using var serverKey = RSA.Create(2048);
        var serverRequest = new CertificateRequest("CN=localhost", serverKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        serverRequest.CertificateExtensions.Add(names.Build());
        string crlUrl = $"http://127.0.0.1:{FreePort()}/ca.crl";
        serverRequest.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension([crlUrl]));
        // A list with no revoked entries, numbered 1, signed by the CA, next update in a day.
        byte[] crl = new CertificateRevocationListBuilder().Build(_ca, 1, DateTimeOffset.UtcNow.AddDays(1), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        _crlServer.Prefixes.Add(crlUrl[..(crlUrl.LastIndexOf('/') + 1)]);
        _crlServer.Start();
        // Every request gets the same list, whatever its path, for as long as the listener runs.
        _ = Task.Run(async () =>
        {
            while (_crlServer.IsListening)
            {
                var context = await _crlServer.GetContextAsync();
                context.Response.ContentType = "application/pkix-crl";
                await context.Response.OutputStream.WriteAsync(crl);
                context.Response.Close();
            }
        });
        // Server authentication only.
        serverRequest.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
        // Back-dated five minutes so it is already valid when checked. Its serial number differs
        // from the client certificates' serial number below.
        using var server = serverRequest.Create(_ca, DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(1), [1, 2, 3, 4]);
        File.WriteAllText(Path.Combine(_folder, "ca.pem"), _ca.ExportCertificatePem());
        File.WriteAllText(Path.Combine(_folder, "server.pem"), server.ExportCertificatePem());
        // The key is written unencrypted as PKCS#8 PEM for mosquitto's keyfile.
        File.WriteAllText(Path.Combine(_folder, "server.key"), serverKey.ExportPkcs8PrivateKeyPem());

        using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        root.Open(OpenFlags.ReadWrite);
        // Only the public certificate is added, loaded from its raw bytes. Dispose removes it
        // again.
        root.Add(X509CertificateLoader.LoadCertificate(_ca.RawData));
    }

    /// <summary>Null when mosquitto is not installed.</summary>
    public string? Executable { get; }

    public int Port { get; private set; }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port. Stopping the probe releases that port for the
        // next user.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Start()
    {
        // Ends any broker from an earlier Start. Each start gets a new port and config.
        Stop();
        Port = FreePort();
        string config = Path.Combine(_folder, "mosquitto.conf");
        // require_certificate makes every client present a certificate signed by the CA.
        // allow_anonymous lets such clients in without a user name. The trailing empty item ends
        // the file with a newline.
        File.WriteAllText(config, string.Join('\n',
            $"listener {Port} 127.0.0.1",
            $"cafile {Path.Combine(_folder, "ca.pem")}",
            $"certfile {Path.Combine(_folder, "server.pem")}",
            $"keyfile {Path.Combine(_folder, "server.key")}",
            "require_certificate true",
            "allow_anonymous true",
            "persistence false",
            $"user {Environment.UserName}",
            ""));
        // Standard error is captured so a failed start can report it.
        _process = Process.Start(new ProcessStartInfo(Executable!, ["-c", config]) { RedirectStandardError = true, RedirectStandardOutput = true })!;
        // Up to 100 connection attempts 50 ms apart, about five seconds, for the listener to
        // accept.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, Port);
                return;
            }
            catch (SocketException)
            {
                Thread.Sleep(50);
            }
        }
        throw new InvalidOperationException("mosquitto did not start: " + _process.StandardError.ReadToEnd());
    }

    public void Stop()
    {
        if (_process is { HasExited: false })
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>A client certificate signed by the run's CA, with its private key.</summary>
    public X509Certificate2 IssueClientCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=device", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.2")], false));
        using var issued = request.Create(_ca, DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(1), [5, 6, 7, 8]);
        using var withKey = issued.CopyWithPrivateKey(key);
        // The certificate is exported to PKCS#12 and loaded back, so it keeps its private key
        // after key and withKey are disposed.
        return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
    }

    public void Dispose()
    {
        Stop();
        _crlServer.Close();
        using (var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            root.Open(OpenFlags.ReadWrite);
            // Matches the copy added in the constructor, since both hold the same certificate.
            root.Remove(_ca);
        }
        _ca.Dispose();
        Directory.Delete(_folder, true);
    }
}

/// <summary>
/// One broker serves all tests of the class. Each test restarts it on a new port.
/// </summary>
public class MqttBridgeTests : IClassFixture<TlsBroker>
{
    private readonly TlsBroker _broker;

    public MqttBridgeTests(TlsBroker broker)
    {
        _broker = broker;
    }

    private void StartBroker()
    {
        // A missing mosquitto fails the test rather than skipping it.
        Assert.True(_broker.Executable != null, "mosquitto is not installed (Debian package mosquitto); .ci/run installs it.");
        _broker.Start();
    }

    private static BridgeClient NewBridge() => CompositionRoot.Build().GetRequiredService<BridgeClientFactory>().Create();

    /// <summary>
    /// Each connection presents a newly issued client certificate.
    /// </summary>
    private Task Connect(BridgeClient bridge, string clientId) =>
        bridge.ConnectAsync(new BrokerOptions { Host = "localhost", Port = _broker.Port }, _broker.IssueClientCertificate(), clientId);

    [Fact]
    public async Task AJsonMessage_PublishedOnATopic_ComesBackToItsSubscriber_OverMutualTls()
    {
        StartBroker();
        await using var bridge = NewBridge();
        // Continuations run off the bridge's handler, so the test's await does not run inside it.
        var received = new TaskCompletionSource<ReceivedMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        bridge.AddMessageHandler(message =>
        {
            received.TrySetResult(message);
            return Task.CompletedTask;
        });

        await Connect(bridge, "device-1");
        // The # wildcard covers the topic published below.
        await bridge.SubscribeAsync("root/account/#");
        await bridge.PublishAsync("root/account/hello/p1", new JsonObject { ["type"] = "hello", ["n"] = 1 });

        var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("root/account/hello/p1", message.Topic);
        Assert.Equal("hello", (string?)message.Payload["type"]);
        Assert.Equal(1, (int?)message.Payload["n"]);
    }

    [Fact]
    public async Task ALostBroker_IsReported_ButADisconnectAskedFor_IsNot()
    {
        StartBroker();
        int asked = 0;
        // A bridge that only ever disconnects on request must never call its handler.
        await using (var quiet = NewBridge())
        {
            quiet.AddDisconnectedHandler(() => { asked++; return Task.CompletedTask; });
            await Connect(quiet, "device-2");
            await quiet.DisconnectAsync();
        }

        await using var bridge = NewBridge();
        var lost = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        bridge.AddDisconnectedHandler(() => { lost.TrySetResult(); return Task.CompletedTask; });
        await Connect(bridge, "device-3");
        // A requested disconnect, then a reconnect on the same bridge. Only the broker stopping
        // should complete lost.
        await bridge.DisconnectAsync();
        await Connect(bridge, "device-3");
        _broker.Stop();

        await lost.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(0, asked);
    }
}
