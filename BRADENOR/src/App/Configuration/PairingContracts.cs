using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using App.Providers;
using BRADENOR.Models;
using BRADENOR.Services.Interco;
using LanroRen.Core.Interco;
using Org.BouncyCastle.Crypto;

namespace App.Configuration;

/// <summary>
/// Pairs the account with platforms and keeps the paired sessions (PairingService).
/// </summary>
public interface IPolicyEngine
{
    event Action? Changed;
    IReadOnlyList<PairedSession> PairedSessions { get; }
    IReadOnlyList<string> PairedPlatforms { get; }
    Task<PairingRecord> BeginPairingAsync(PairingLink link);
    Task CompletePairingAsync(PairingRecord pendingPairing);
    Task DisposePendingAsync(PairingRecord pendingPairing);
    Task AcknowledgeSessionAsync(PairedSession session);
    Task UnpairPlatformAsync(string platform);
    Task CloseAllSessionsAsync();

    Task<PairingRecord> OpenAsync(PairingLink link) => BeginPairingAsync(link);
    Task Confirm(PairingRecord pendingPairing) => CompletePairingAsync(pendingPairing);
    Task CancelAsync(PairingRecord pendingPairing) => DisposePendingAsync(pendingPairing);
    Task End(PairedSession session) => AcknowledgeSessionAsync(session);
    Task Forget(string platform) => UnpairPlatformAsync(platform);
    IReadOnlyList<PairedSession> Sessions() => PairedSessions;
    IReadOnlyList<string> PinnedPlatforms() => PairedPlatforms;
}

/// <summary>
/// Reads a platform's broker settings (DiscoveryClient).
/// </summary>
public interface ClientBase
{
    Task<Settings2> GetDiscoveryAsync(string authority);

    Task<Settings2> FetchSettingsAsync(string authority) => GetDiscoveryAsync(authority);
}

/// <summary>
/// One broker connection (MqttBridge).
/// </summary>
public interface BridgeClient : IAsyncDisposable
{
    event Func<ReceivedMessage, Task>? OnMessage;
    event Func<Task>? Disconnected;
    Task ConnectAsync(BrokerOptions broker, X509Certificate2 certificate, string clientId);
    Task SubscribeAsync(string topic);
    Task PublishAsync(string topic, JsonObject payload);
    Task DisconnectAsync();

    void AddMessageHandler(Func<ReceivedMessage, Task> handler) => OnMessage += handler;
    void RemoveMessageHandler(Func<ReceivedMessage, Task> handler) => OnMessage -= handler;
    void AddDisconnectedHandler(Func<Task> handler) => Disconnected += handler;
}

/// <summary>
/// Creates broker connections (MqttBridgeFactory).
/// </summary>
public interface BridgeClientFactory
{
    BridgeClient CreateClient();

    BridgeClient Create() => CreateClient();
}

/// <summary>
/// A message received from the broker: its topic and JSON payload.
/// </summary>
public sealed class ReceivedMessage
{
    public ReceivedMessage(string topic, JsonObject payload)
    {
        Topic = topic;
        Payload = payload;
    }

    public string Topic { get; }

    public JsonObject Payload { get; }
}

/// <summary>
/// The per-platform group catalog a pairing context gets (GroupCatalog2); its owner disposes it.
/// </summary>
public interface GroupCatalogBase : IGroupFilter, IDisposable
{
}

/// <summary>
/// What a platform's API is reached with: the platform, its API address and the account's key,
/// certificate and e-mail that sign each request.
/// </summary>
public sealed class PairingContext
{
    public PairingContext(string platform, string apiBaseUrl, AsymmetricCipherKeyPair accountKey, byte[] certificateDer, string email)
    {
        Platform = platform;
        ApiBaseUrl = apiBaseUrl;
        AccountKey = accountKey;
        CertificateDer = certificateDer;
        Email = email;
    }

    public string Platform { get; }
    public string ApiBaseUrl { get; }
    public AsymmetricCipherKeyPair AccountKey { get; }
    public byte[] CertificateDer { get; }
    public string Email { get; }

    public string GetPlatform() => Platform;
}

/// <summary>
/// Requests to a paired platform's API, each signed with a request token of the account.
/// </summary>
public static class PairingTransport
{
    public static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// GET url (relative to the context's API address); a failing status throws
    /// HttpRequestException.
    /// </summary>
    public static async Task<HttpResponseMessage> SendRequestAsync(HttpClient httpClient, IPairingProtocol protocol, PairingContext context, string url)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, context.ApiBaseUrl.TrimEnd('/') + url);
        string token = protocol.IssueRequestJwt(context.AccountKey, new List<byte[]> { context.CertificateDer }, context.Email, context.ApiBaseUrl, DateTimeOffset.UtcNow);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var response = await httpClient.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return response;
    }
}

/// <summary>
/// A pairing link: the platform to pair with, the pairing id it shows and its session key
/// fingerprint. Read from the query "platform=...&amp;pid=...&amp;key=...".
/// </summary>
public sealed class PairingLink
{
    public PairingLink(string platform, string pairingId, string platformKey)
    {
        Platform = platform;
        PairingId = pairingId;
        PlatformKey = platformKey;
    }

    public string Platform { get; }
    public string Domain => Platform;
    public string PairingId { get; }
    public string PlatformKey { get; }
    public string PlatformUrl => A(Platform);

    /// <summary>The https address of a host.</summary>
    public static string A(string authority) => Uri.UriSchemeHttps + "://" + authority;

    /// <summary>Where the user signs in to a platform.</summary>
    public static string SignInUrl(string platform) => A(platform) + "/";

    /// <summary>Null when a part is missing or the platform is not a host name.</summary>
    public static PairingLink? Parse(string query)
    {
        if (string.IsNullOrWhiteSpace(query))
            return null;
        var values = query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(part => part.Split('=', 2))
            .Where(pair => pair.Length == 2)
            .GroupBy(pair => pair[0], StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1]), StringComparer.OrdinalIgnoreCase);
        if (!values.TryGetValue("platform", out var platform) || !values.TryGetValue("pid", out var pairingId) || !values.TryGetValue("key", out var key))
            return null;
        if (string.IsNullOrWhiteSpace(pairingId) || string.IsNullOrWhiteSpace(key) || Uri.CheckHostName(platform.Split(':')[0]) == UriHostNameType.Unknown)
            return null;
        return new PairingLink(platform, pairingId, key);
    }
}

/// <summary>
/// A pairing waiting for the user to accept its code; it owns its broker connection until it is
/// completed or dropped.
/// </summary>
public sealed class PairingRecord
{
    public PairingRecord(PairingLink link, string code, string url, string sessionId, string email, string helloTopic, string pairingTopic,
        AsymmetricCipherKeyPair accountKey, string certificatePem, SessionPublicKey sessionKey, BridgeClient connection)
    {
        Link = link;
        Code = code;
        Url = url;
        SessionId = sessionId;
        Email = email;
        HelloTopic = helloTopic;
        PairingTopic = pairingTopic;
        AccountKey = accountKey;
        CertificatePem = certificatePem;
        SessionKey = sessionKey;
        Connection = connection;
    }

    public PairingLink Link { get; }
    public string Code { get; }
    /// <summary>The platform page the user opens to accept the pairing.</summary>
    public string Url { get; }
    public string SessionId { get; }
    public string Email { get; }
    public string HelloTopic { get; }
    public string PairingTopic { get; }
    public AsymmetricCipherKeyPair AccountKey { get; }
    public string CertificatePem { get; }
    public SessionPublicKey SessionKey { get; }
    public BridgeClient Connection { get; }
}

/// <summary>
/// Broker topics of an account under a platform's topic root.
/// </summary>
public static class TopicBuilder
{
    public static string AccountTopic(string topicRoot, string accountKey) => topicRoot.TrimEnd('/') + "/" + accountKey + "/#";

    public static string HelloTopic(string topicRoot, string accountKey, string pairingId) => topicRoot.TrimEnd('/') + "/" + accountKey + "/hello/" + pairingId;

    public static string PairingTopic(string topicRoot, string accountKey, string sessionId) => topicRoot.TrimEnd('/') + "/" + accountKey + "/session/" + sessionId;
}

/// <summary>
/// The platforms pinned on a profile: a platform is pinned when a pairing with it is confirmed.
/// </summary>
public static class PinnedPlatformStore
{
    public static IReadOnlyList<string> GetPinnedPlatforms(UserProfile? profile) => profile?.PinnedPlatforms?.ToList() ?? new List<string>();

    public static void PinPlatform(UserProfile profile, string platform)
    {
        profile.PinnedPlatforms ??= new List<string>();
        if (!profile.PinnedPlatforms.Contains(platform))
            profile.PinnedPlatforms.Add(platform);
    }

    public static void UnpinPlatform(UserProfile profile, string platform) => profile.PinnedPlatforms?.Remove(platform);
}

/// <summary>
/// Answers a paired platform's key request (Envelope's CreateKeyResults); null when the payload is not
/// one.
/// </summary>
public static class KeyRequestResponder
{
    public static JsonObject? TryRespond(JsonObject payload, string sessionId, SessionPublicKey sessionKey, EncryptionKey encryptionKey,
        AsymmetricCipherKeyPair accountKey, DateTimeOffset now, IGroupFilter groupFilter)
        => Attestation.PairingMessageBuilder.CreateKeyResults(payload, sessionId, sessionKey, encryptionKey, accountKey, now, groupFilter);
}

/// <summary>
/// Answers a paired platform's group attestation request (Envelope's CreateGroupResponse).
/// </summary>
public static class CertificateRequestResponder
{
    public static JsonObject? TryRespond(JsonObject payload, string sessionId, SessionPublicKey sessionKey, EncryptionKey encryptionKey,
        AsymmetricCipherKeyPair accountKey, string certificatePem, DateTimeOffset now, IGroupFilter groupFilter)
        => Attestation.GroupAttestation.CreateGroupResponse(payload, sessionId, sessionKey, encryptionKey, accountKey, certificatePem, now, groupFilter);
}

/// <summary>
/// Answers a paired platform's epoch attestation request (Envelope's CreateEpochResponse).
/// </summary>
public static class SignatureRequestResponder
{
    public static JsonObject? TryRespond(JsonObject payload, string sessionId, SessionPublicKey sessionKey, EncryptionKey encryptionKey,
        AsymmetricCipherKeyPair accountKey, string certificatePem, DateTimeOffset now, IGroupFilter groupFilter)
        => Attestation.PairingAttestation.CreateEpochResponse(payload, sessionId, sessionKey, encryptionKey, accountKey, certificatePem, now, groupFilter);
}

/// <summary>
/// The keys of the groups of each paired platform: one catalog per platform, made by the
/// responder (GroupCatalogFactory) and dropped when the platform is unpaired. As a key filter it
/// asks every platform's catalog.
/// </summary>
public sealed class CertificateKeyResolver : IGroupFilter
{
    private readonly IMessageResponder _responder;
    private readonly IUserDataService _userData;
    private readonly EncryptionKey _encryptionKey;
    private readonly Dictionary<string, GroupCatalogBase> _catalogs = new();
    private readonly object _gate = new();

    public CertificateKeyResolver(IMessageResponder responder, IUserDataService userData, EncryptionKey encryptionKey)
    {
        _responder = responder;
        _userData = userData;
        _encryptionKey = encryptionKey;
    }

    public IGroupFilter GetGroupFilter(string platform)
    {
        lock (_gate)
        {
            if (!_catalogs.TryGetValue(platform, out var catalog))
            {
                UserProfile profile = _userData.GetProfile();
                catalog = _responder.Respond(new PairingContext(platform, PairingLink.A(platform), KeyPairExtensions.ToRsaKeyPair(_encryptionKey),
                    CertificateUtil.PemToDer(profile?.Certificat), profile?.Email));
                _catalogs[platform] = catalog;
            }
            return catalog;
        }
    }

    public void Forget(string platform)
    {
        GroupCatalogBase? catalog;
        lock (_gate)
        {
            if (_catalogs.Remove(platform, out catalog) == false)
                return;
        }
        catalog.Dispose();
    }

    public IEnumerable<EncryptionKey> ResolveRecipients(IEnumerable<PublicKey> items)
    {
        List<GroupCatalogBase> catalogs;
        lock (_gate)
        {
            catalogs = _catalogs.Values.ToList();
        }
        var keys = items.ToList();
        return catalogs.SelectMany(c => c.ResolveRecipients(keys)).ToList();
    }
}
