using App.Configuration;
using App.Localization2;
using App.Providers;
using Core;
using BRADENOR.Models;
using BRADENOR.Services.Interco;
using LanroRen.Core.Interco;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace App.Drives
{
    /// <summary>Pairs the user's account with a platform over the broker and keeps track of the paired sessions.</summary>
    public class PairingService : IPolicyEngine
    {
        /// <summary>Upper bound on how long a confirmed pairing stays valid.</summary>
        private static readonly TimeSpan PairingRetention = TimeSpan.FromHours(8);

        private const string PlatformUrlPath = "/#/lockystar?pid=";
        private const string TokenUrlPath = "&token=";
        private const string EmailSeparator = "-";

        private readonly ClientBase _settingsClient;
        private readonly BridgeClientFactory _bridgeFactory;
        private readonly IPairingProtocol _protocol;
        private readonly IUserDataService _userData;
        private readonly EncryptionKey _encryptionKey;
        private readonly CertificateKeyResolver _keyResolver;
        private readonly ILogger<PairingService> _logger;

        private readonly object _gate = new ();
        private readonly List<PairingRecord> _pendingSessions = new ();
        private readonly List<PairedSession> _pairedSessions = new ();

        /// <summary>How long a pending pairing stays valid before it is dropped.</summary>
        private TimeSpan _codeTimeout = TimeSpan.FromMinutes(2);

        /// <summary>How long we wait for the platform to propose its session key.</summary>
        private TimeSpan _sessionKeyTimeout = TimeSpan.FromSeconds(30);

        /// <summary>Delay between two hello attempts while waiting for the session key.</summary>
        private TimeSpan _blockRetryDelay = TimeSpan.FromSeconds(5);

        /// <summary>How long we wait for the platform to answer a pairing confirmation.</summary>
        private TimeSpan _receiptTimeout = TimeSpan.FromSeconds(30);

        /// <summary>Initialises a new instance of the <see cref="PairingService"/> class.</summary>
        /// <param name="settingsClient">The client fetching the broker settings of a platform.</param>
        /// <param name="bridgeFactory">The factory creating broker connections.</param>
        /// <param name="protocol">The pairing protocol.</param>
        /// <param name="userData">The user data service.</param>
        /// <param name="encryptionKey">The local encryption key.</param>
        /// <param name="keyResolver">The per-platform key resolver.</param>
        /// <param name="messageBus">The message bus.</param>
        /// <param name="logger">The logging mechanism.</param>
        public PairingService(
            ClientBase settingsClient,
            BridgeClientFactory bridgeFactory,
            IPairingProtocol protocol,
            IUserDataService userData,
            EncryptionKey encryptionKey,
            CertificateKeyResolver keyResolver,
            IMessageBus messageBus,
            ILogger<PairingService> logger)
        {
            _settingsClient = settingsClient;
            _bridgeFactory = bridgeFactory;
            _protocol = protocol;
            _userData = userData;
            _encryptionKey = encryptionKey;
            _keyResolver = keyResolver;
            _logger = logger;

            // Both subscriptions live as long as the service. A cache reset closes every pending
            // and paired session.
            messageBus.Subscribe<CacheResetMessage>(OnCacheReset, null);
            messageBus.Subscribe<AccountUnlocked>(OnAccountUnlocked, null);
        }

        /// <summary>Occurs when pairings are added or dropped.</summary>
        public event Action? Changed;

        /// <summary>A snapshot of the paired sessions.</summary>
        public IReadOnlyList<PairedSession> PairedSessions
        {
            get
            {
                lock (_gate)
                {
                    // A copy is returned so callers can iterate while sessions are added or
                    // removed on other threads.
                    return new List<PairedSession>(_pairedSessions);
                }
            }
        }

        /// <summary>The platforms pinned on the user's profile.</summary>
        public IReadOnlyList<string> PairedPlatforms => PinnedPlatformStore.GetPinnedPlatforms(_userData.GetProfile());

        /// <summary>How long a pending pairing stays valid.</summary>
        public TimeSpan PairingTimeout
        {
            get => _codeTimeout;
            set => _codeTimeout = value;
        }

        /// <summary>How long the platform's session key is waited for.</summary>
        public TimeSpan SessionKeyWindow
        {
            get => _sessionKeyTimeout;
            set => _sessionKeyTimeout = value;
        }

        /// <summary>The delay between two hello attempts.</summary>
        public TimeSpan SessionKeyRetryInterval
        {
            get => _blockRetryDelay;
            set => _blockRetryDelay = value;
        }

        /// <summary>How long the platform's answer to a confirmation is waited for.</summary>
        public TimeSpan PairedReplyTimeout
        {
            get => _receiptTimeout;
            set => _receiptTimeout = value;
        }

        /// <summary>Starts a pairing with the given platform.</summary>
        /// <param name="link">The platform to pair with.</param>
        /// <returns>The pending pairing, holding the code to show the user.</returns>
        /// <exception cref="PairingException">If there is no certificate, the platform is unavailable or the exchange fails.</exception>
        public async Task<PairingRecord> BeginPairingAsync(PairingLink link)
        {
            UserProfile profile = _userData.GetProfile();
            // Checking the certificate before any network call avoids opening a broker connection
            // that would fail to authenticate.
            if (!profile.HasCertificate())
            {
                throw new PairingException(PairingFailure.NoCertificate, null);
            }

            Settings2? settings = await _settingsClient.FetchSettingsAsync(link.Platform);
            if (settings == null)
            {
                throw new PairingException(PairingFailure.PlatformUnavailable, null);
            }

            AsymmetricCipherKeyPair keyPair = KeyPairExtensions.ToRsaKeyPair(_encryptionKey);
            X509Certificate2 certificate = CreateCertificate(profile.Certificat, keyPair);
            byte[] certificateDer = CertificateUtil.PemToDer(profile.Certificat);
            string accountKey = EmailValue.Normalize(profile.Email);
            string helloTopic = TopicBuilder.HelloTopic(settings.TopicRoot, accountKey, link.PairingId);
            SessionKeyWaiter sessionKeyWaiter = new (_protocol, link);
            BridgeClient client = _bridgeFactory.Create();
            client.AddMessageHandler(sessionKeyWaiter.OnMessageReceived);

            try
            {
                try
                {
                    // The client id combines account, device and pairing id, so each pairing
                    // attempt gets its own broker identity.
                    string clientId = string.Join(
                        StringTable.ClientIdSeparator(),
                        accountKey,
                        profile.DeviceId.ToString(StringTable.GuidFormat()),
                        link.PairingId);
                    await ConnectAsync(client, settings.Broker, certificate, clientId);
                    await client.SubscribeAsync(TopicBuilder.AccountTopic(settings.TopicRoot, accountKey));

                    SessionPublicKey sessionKey = await RequestSessionKeyAsync(client, helloTopic, _protocol.Hello(link.PairingId), sessionKeyWaiter);

                    string sessionId = _protocol.NewSessionId();
                    string code = _protocol.NewCode();
                    DateTimeOffset issuedAt = DateTimeOffset.UtcNow;

                    Contact contact = await _userData.GetUserContact();
                    // The block carries the same deadline, issuedAt plus PairingTimeout, that
                    // ExpirePendingAsync enforces locally.
                    PairingBlockContent blockContent = new (sessionId, code, certificateDer, issuedAt + PairingTimeout)
                    {
                        Keys = new AccountPublicKeys(contact.PublicKey, contact.KyberPublicKey, contact.SigningCertificate, contact.Attestation),
                    };

                    // The block is sealed with the platform's session key, so it can only be sent
                    // after RequestSessionKeyAsync has returned that key.
                    await client.PublishAsync(helloTopic, _protocol.SealBlock(sessionKey, link.PairingId, blockContent));

                    string jwt = _protocol.IssueJwt(keyPair, new List<byte[]> { certificateDer }, profile.Email, link.PlatformUrl, link.PairingId, link.PlatformKey, issuedAt);
                    string platformUrl = string.Concat(new[] { link.PlatformUrl, StringTable.PairingUrlPath(), Uri.EscapeDataString(link.PairingId), StringTable.TokenParameter(), jwt });
                    _logger.LogInformation(StringTable.PairingStartedLog(), link.Platform);

                    string pairingTopic = TopicBuilder.PairingTopic(settings.TopicRoot, accountKey, sessionId);
                    PairingRecord pendingPairing = new (link, code, platformUrl, sessionId, profile.Email, helloTopic, pairingTopic, keyPair, profile.Certificat, sessionKey, client);

                    lock (_gate)
                    {
                        _pendingSessions.Add(pendingPairing);
                    }

                    // The expiry watch is started without awaiting it. It does nothing if the
                    // record was already completed or disposed by then.
                    _ = ExpirePendingAsync(pendingPairing);
                    return pendingPairing;
                }
                catch (Exception)
                {
                    // Until the record is added to the pending list, nothing else owns the client.
                    // Any failure must close it here before rethrowing.
                    await client.DisposeAsync();
                    throw;
                }
            }
            finally
            {
                // The session-key handler is detached on every path. On success the client stays
                // open inside the pending record, and later messages must not reach this waiter.
                client.RemoveMessageHandler(sessionKeyWaiter.OnMessageReceived);
            }
        }

        /// <summary>Completes a pairing once the user accepted the code.</summary>
        /// <param name="pendingPairing">The pending pairing.</param>
        /// <exception cref="PairingException">If the pairing expired, the confirmation could not be sent or was never answered.</exception>
        public async Task CompletePairingAsync(PairingRecord pendingPairing)
        {
            // Removing the pending record first claims it against ExpirePendingAsync and
            // DisposePendingAsync. Only the caller that removes it goes on to use or dispose its
            // connection, so the timer cannot close the connection while the confirmation is in
            // flight.
            if (!RemovePending(pendingPairing))
            {
                throw new PairingException(PairingFailure.PairingExpired, null);
            }

            DateTimeOffset pairedAt = DateTimeOffset.UtcNow;
            JsonObject confirmation = _protocol.Confirmation(
                pendingPairing.AccountKey,
                pendingPairing.Link.PairingId,
                pendingPairing.SessionId,
                pendingPairing.Link.PlatformKey,
                pendingPairing.Email,
                pairedAt + PairingRetention);
            PairedTimeWaiter pairedWaiter = new (_protocol, pendingPairing);
            pendingPairing.Connection.AddMessageHandler(pairedWaiter.OnPairedMessageReceived);

            DateTimeOffset? pairedUntil;
            try
            {
                try
                {
                    await pendingPairing.Connection.PublishAsync(pendingPairing.PairingTopic, confirmation);
                    pairedUntil = await pairedWaiter.WaitForPairedAsync(PairedReplyTimeout);
                }
                catch (Exception ex)
                {
                    // Any failure while publishing or waiting is wrapped as ConfirmationNotSent.
                    // The connection is closed because the pending record has already been claimed
                    // and nobody else will dispose it.
                    _logger.LogWarning(ex, StringTable.ConfirmationFailedLog(), pendingPairing.Link.Platform);
                    await pendingPairing.Connection.DisposeAsync();
                    throw new PairingException(PairingFailure.ConfirmationNotSent, ex);
                }
            }
            finally
            {
                // The confirmation handler is detached whether or not an answer arrived, so it
                // never fires for a later session on the same connection.
                pendingPairing.Connection.RemoveMessageHandler(pairedWaiter.OnPairedMessageReceived);
            }

            // A null result means the reply timeout elapsed without a matching answer from the
            // platform.
            if (!pairedUntil.HasValue)
            {
                _logger.LogWarning(StringTable.ConfirmationNotAcknowledgedLog(), pendingPairing.Link.Platform);
                await pendingPairing.Connection.DisposeAsync();
                throw new PairingException(PairingFailure.ConfirmationNotAcknowledged, null);
            }

            DateTimeOffset latestExpiry = pairedAt + PairingRetention;
            // The session ends at whichever comes first: the expiry the platform answered or eight
            // hours after confirmation. For example, if we confirm at 10:00 and the platform
            // answers 20:00, the session ends at 18:00. If it answers 12:00, it ends at 12:00.
            Register(new PairedSession(pendingPairing, pairedAt, pairedUntil.Value < latestExpiry ? pairedUntil.Value : latestExpiry));
        }

        /// <summary>Ends a paired session, telling the platform before closing its connection.</summary>
        /// <param name="session">The paired session.</param>
        public async Task AcknowledgeSessionAsync(PairedSession session)
        {
            // The expiry timer, the disconnect handler, unpairing and CloseAllSessionsAsync can
            // all reach this method for the same session. The removal makes sure only the first of
            // them publishes and disposes.
            if (!RemovePaired(session))
            {
                return;
            }

            // The same confirmation message is reused with an expiry of now, which tells the
            // platform the session has ended.
            JsonObject message = _protocol.Confirmation(session.AccountKey, session.Link.PairingId, session.SessionId, session.Link.PlatformKey, session.Email, DateTimeOffset.UtcNow);
            try
            {
                await session.Connection.PublishAsync(session.PairingTopic, message);
            }
            catch (Exception ex)
            {
                // A failed farewell is only logged. The connection is still disposed below, so the
                // session never stays half open.
                _logger.LogWarning(ex, StringTable.AcknowledgementFailedLog(), session.Platform);
            }

            _logger.LogInformation(StringTable.SessionAcknowledgedLog(), session.Platform);
            await session.Connection.DisposeAsync();
        }

        /// <summary>Drops a pending pairing, closing its connection.</summary>
        /// <param name="pendingPairing">The pending pairing.</param>
        public async Task DisposePendingAsync(PairingRecord pendingPairing)
        {
            if (!RemovePending(pendingPairing))
            {
                return;
            }

            _logger.LogInformation(StringTable.PendingPairingDisposedLog(), pendingPairing.Link.Platform);
            await pendingPairing.Connection.DisposeAsync();
        }

        /// <summary>Unpins a platform and ends every session paired with it.</summary>
        /// <param name="platform">The platform to unpair.</param>
        public async Task UnpairPlatformAsync(string platform)
        {
            UserProfile profile = _userData.GetProfile();
            // The platform is unpinned and its keys are forgotten before its sessions are ended,
            // so a request handled meanwhile no longer resolves keys for it.
            PinnedPlatformStore.UnpinPlatform(profile, platform);
            _userData.SaveProfile(profile);
            _keyResolver.Forget(platform);
            _logger.LogInformation(StringTable.PlatformUnpairedLog(), platform);

            // PairedSessions returns a copy, so AcknowledgeSessionAsync can remove entries from
            // the live list during this loop.
            foreach (PairedSession session in PairedSessions)
            {
                if (session.Platform == platform)
                {
                    await AcknowledgeSessionAsync(session);
                }
            }

            Changed?.Invoke();
        }

        /// <summary>Drops every pending pairing and ends every paired session.</summary>
        public async Task CloseAllSessionsAsync()
        {
            List<PairingRecord> pending;
            lock (_gate)
            {
                // The pending list is copied under the lock because DisposePendingAsync removes
                // entries from it while the loop runs.
                pending = new List<PairingRecord>(_pendingSessions);
            }

            foreach (PairingRecord pendingPairing in pending)
            {
                await DisposePendingAsync(pendingPairing);
            }

            foreach (PairedSession session in PairedSessions)
            {
                await AcknowledgeSessionAsync(session);
            }
        }

        /// <summary>Registers a confirmed session: answers its requests, pins its platform and watches its expiry.</summary>
        /// <param name="session">The paired session.</param>
        private void Register(PairedSession session)
        {
            // The handlers are attached before the session is listed, so a request arriving right
            // after registration is already answered.
            session.Connection.AddMessageHandler(new SessionMessageHandler(session, _encryptionKey, _keyResolver.GetGroupFilter(session.Platform), _logger).HandleMessageAsync);
            session.Connection.AddDisconnectedHandler(new SessionCloser(this, session).Run);

            UserProfile profile = _userData.GetProfile();
            // Pinning is persisted on each confirmed pairing, so the platform shows in
            // PairedPlatforms even after its sessions end.
            PinnedPlatformStore.PinPlatform(profile, session.Platform);
            _userData.SaveProfile(profile);

            lock (_gate)
            {
                _pairedSessions.Add(session);
            }

            _logger.LogInformation(StringTable.SessionPairedLog(), session.Platform, session.ExpiresAt);
            Changed?.Invoke();
            _ = ExpireSessionAsync(session);
        }

        private bool RemovePaired(PairedSession session)
        {
            bool removed;
            lock (_gate)
            {
                removed = _pairedSessions.Remove(session);
            }

            if (removed)
            {
                // Changed is raised only when a session was actually removed, so repeated closes
                // of the same session notify once.
                Changed?.Invoke();
            }

            return removed;
        }

        private bool RemovePending(PairingRecord pendingPairing)
        {
            lock (_gate)
            {
                return _pendingSessions.Remove(pendingPairing);
            }
        }

        /// <summary>Drops a pending pairing once its timeout elapsed, closing its connection.</summary>
        /// <param name="pendingPairing">The pending pairing to watch.</param>
        private async Task ExpirePendingAsync(PairingRecord pendingPairing)
        {
            // The delay uses PairingTimeout as it is when the pairing starts. Changing the
            // property later does not affect pairings already waiting.
            await Task.Delay(PairingTimeout);
            if (!RemovePending(pendingPairing))
            {
                return;
            }

            _logger.LogInformation(StringTable.PendingPairingExpiredLog(), pendingPairing.Link.Platform);
            await pendingPairing.Connection.DisposeAsync();
        }

        /// <summary>Ends a paired session once it expired.</summary>
        /// <param name="session">The paired session to watch.</param>
        private async Task ExpireSessionAsync(PairedSession session)
        {
            // If the session is already past its expiry when registered, remaining is zero or
            // negative and the session is ended at once.
            TimeSpan remaining = session.ExpiresAt - DateTimeOffset.UtcNow;
            if (remaining > TimeSpan.Zero)
            {
                await Task.Delay(remaining);
            }

            await AcknowledgeSessionAsync(session);
        }

        /// <summary>Forgets a paired session whose connection dropped.</summary>
        /// <param name="session">The paired session.</param>
        private async Task CloseSessionAsync(PairedSession session)
        {
            if (!RemovePaired(session))
            {
                return;
            }

            _logger.LogWarning(StringTable.SessionClosedLog(), session.Platform);
            await session.Connection.DisposeAsync();
        }

        /// <summary>
        /// This is an async void handler, so exceptions are caught here; otherwise they would
        /// escape to the synchronisation context. Changed is raised even when closing failed.
        /// </summary>
        private async void OnCacheReset(CacheResetMessage message)
        {
            try
            {
                await CloseAllSessionsAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, StringTable.CloseAllFailedLog());
            }

            Changed?.Invoke();
        }

        private void OnAccountUnlocked(AccountUnlocked message)
        {
            Changed?.Invoke();
        }

        /// <summary>Creates the certificate authenticating this device on the broker.</summary>
        /// <param name="certificatePem">The account certificate.</param>
        /// <param name="keyPair">The key pair placed in the certificate.</param>
        /// <returns>The certificate.</returns>
        private X509Certificate2 CreateCertificate(string certificatePem, AsymmetricCipherKeyPair keyPair)
        {
            try
            {
                return CertificateUtil.CreatePfxWithKey(certificatePem, keyPair);
            }
            catch (ArgumentException ex)
            {
                _logger.LogWarning(ex, StringTable.NoUsableCertificateLog());
                throw new PairingException(PairingFailure.NoCertificate, ex);
            }
        }

        /// <summary>Connects to the broker.</summary>
        /// <param name="client">The connection to open.</param>
        /// <param name="broker">The broker to connect to.</param>
        /// <param name="certificate">The client certificate.</param>
        /// <param name="clientId">The client identifier.</param>
        /// <exception cref="PairingException">If the broker cannot be reached.</exception>
        private async Task ConnectAsync(BridgeClient client, BrokerOptions broker, X509Certificate2 certificate, string clientId)
        {
            try
            {
                await client.ConnectAsync(broker, certificate, clientId);
            }
            catch (Exception ex)
            {
                // Broker failures are logged with host and port, then reported as
                // BrokerUnreachable whatever the underlying exception was.
                _logger.LogWarning(ex, StringTable.BrokerConnectionFailedLog(), broker.Host, broker.Port);
                throw new PairingException(PairingFailure.BrokerUnreachable, ex);
            }
        }

        /// <summary>Publishes the hello until the platform proposes its session key or the window closes.</summary>
        /// <param name="client">The connection to send through.</param>
        /// <param name="topic">The hello topic.</param>
        /// <param name="hello">The hello message.</param>
        /// <param name="waiter">The waiter collecting the session key.</param>
        /// <returns>The platform session key.</returns>
        /// <exception cref="PairingException">If no session key arrives.</exception>
        private async Task<SessionPublicKey> RequestSessionKeyAsync(BridgeClient client, string topic, JsonObject hello, SessionKeyWaiter waiter)
        {
            // The hello is republished every retry interval until a key arrives or the window runs
            // out. With a 30 s window and a 5 s interval, that is at most six publishes. The last
            // wait is trimmed to whatever is left of the window.
            TimeSpan remaining = SessionKeyWindow;
            while (remaining > TimeSpan.Zero)
            {
                await client.PublishAsync(topic, hello);
                TimeSpan wait = remaining < SessionKeyRetryInterval ? remaining : SessionKeyRetryInterval;
                try
                {
                    // A timeout from WaitAsync only stops this wait. The waiter's task stays
                    // pending, so a key that arrives later is still picked up by the next round.
                    return await waiter.SessionKeyTask.WaitAsync(wait);
                }
                catch (TimeoutException)
                {
                    remaining -= wait;
                }
            }

            _logger.LogWarning(StringTable.SessionKeyNotReceivedLog());
            throw new PairingException(PairingFailure.SessionKeyNotReceived, null);
        }

        /// <summary>Answers the requests a paired platform sends on its session.</summary>
        private sealed class SessionMessageHandler
        {
            private readonly PairedSession _session;
            private readonly EncryptionKey _encryptionKey;
            private readonly IGroupFilter _groupFilter;
            private readonly ILogger _logger;

            public SessionMessageHandler(PairedSession session, EncryptionKey encryptionKey, IGroupFilter groupFilter, ILogger logger)
            {
                _session = session;
                _encryptionKey = encryptionKey;
                _groupFilter = groupFilter;
                _logger = logger;
            }

            public async Task HandleMessageAsync(ReceivedMessage message)
            {
                DateTimeOffset now = DateTimeOffset.UtcNow;
                // Expiry is checked on every message as well, because the expiry timer may not
                // have fired yet when a late request arrives.
                if (_session.IsExpired(now))
                {
                    return;
                }

                try
                {
                    // The responders are tried in order, and the first one that recognises the
                    // payload produces the reply. A payload none of them recognises gets no
                    // answer.
                    JsonObject? reply = KeyRequestResponder.TryRespond(message.Payload, _session.SessionId, _session.SessionKey, _encryptionKey, _session.AccountKey, now, _groupFilter)
                        ?? CertificateRequestResponder.TryRespond(message.Payload, _session.SessionId, _session.SessionKey, _encryptionKey, _session.AccountKey, _session.CertificatePem, now, _groupFilter)
                        ?? SignatureRequestResponder.TryRespond(message.Payload, _session.SessionId, _session.SessionKey, _encryptionKey, _session.AccountKey, _session.CertificatePem, now, _groupFilter);
                    if (reply == null)
                    {
                        return;
                    }

                    await _session.Connection.PublishAsync(_session.SessionTopic, reply);
                    _logger.LogInformation(StringTable.SessionReplySentLog(), _session.Platform);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, StringTable.SessionReplyFailedLog(), _session.Platform);
                }
            }
        }

        /// <summary>Closes a paired session when its connection drops.</summary>
        private sealed class SessionCloser
        {
            private readonly PairingService _service;
            private readonly PairedSession _session;

            public SessionCloser(PairingService service, PairedSession session)
            {
                _service = service;
                _session = session;
            }

            public Task Run()
            {
                return _service.CloseSessionAsync(_session);
            }
        }

        /// <summary>Collects the session key the platform proposes.</summary>
        private sealed class SessionKeyWaiter
        {
            private readonly IPairingProtocol _protocol;
            private readonly PairingLink _link;
            /// <summary>
            /// With RunContinuationsAsynchronously, the awaiting pairing code does not run inline
            /// on the broker's message callback. TrySetResult ignores any key proposed after the
            /// first.
            /// </summary>
            private readonly TaskCompletionSource<SessionPublicKey> _sessionKey = new (TaskCreationOptions.RunContinuationsAsynchronously);

            public SessionKeyWaiter(IPairingProtocol protocol, PairingLink link)
            {
                _protocol = protocol;
                _link = link;
            }

            public Task<SessionPublicKey> SessionKeyTask => _sessionKey.Task;

            public Task OnMessageReceived(ReceivedMessage message)
            {
                // Messages that are not a session key for this pairing id and platform key yield
                // null and are ignored.
                SessionPublicKey key = _protocol.ReadSessionKey(message.Payload, _link.PairingId, _link.PlatformKey);
                if (key != null)
                {
                    _sessionKey.TrySetResult(key);
                }

                return Task.CompletedTask;
            }
        }

        /// <summary>Collects the platform's answer to a pairing confirmation.</summary>
        private sealed class PairedTimeWaiter
        {
            private readonly IPairingProtocol _protocol;
            private readonly PairingRecord _pendingPairing;
            /// <summary>
            /// Continuations run asynchronously for the same reason as in SessionKeyWaiter. Only
            /// the first matching answer is kept.
            /// </summary>
            private readonly TaskCompletionSource<DateTimeOffset> _pairedUntil = new (TaskCreationOptions.RunContinuationsAsynchronously);

            public PairedTimeWaiter(IPairingProtocol protocol, PairingRecord pendingPairing)
            {
                _protocol = protocol;
                _pendingPairing = pendingPairing;
            }

            public async Task<DateTimeOffset?> WaitForPairedAsync(TimeSpan timeout)
            {
                try
                {
                    return await _pairedUntil.Task.WaitAsync(timeout);
                }
                catch (TimeoutException)
                {
                    // A timeout is turned into null so the caller can tell "no answer" apart from
                    // a failed publish.
                    return null;
                }
            }

            public Task OnPairedMessageReceived(ReceivedMessage message)
            {
                // Only answers matching both this pairing id and this session id complete the
                // wait.
                DateTimeOffset? pairedUntil = _protocol.ReadPaired(message.Payload, _pendingPairing.Link.PairingId, _pendingPairing.SessionId);
                if (pairedUntil.HasValue)
                {
                    _pairedUntil.TrySetResult(pairedUntil.Value);
                }

                return Task.CompletedTask;
            }
        }
    }
}
