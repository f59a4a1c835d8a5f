/*
 * Lazily builds one MQTT bridge connection per service instance and hands the cached connection to
 * callers. GetBridgeConnection connects, announces itself with a START message, caches the
 * connection, and registers a listener that resends the last message whenever the other side sends
 * START. InvalidateService disconnects and clears the cache, so the next GetBridgeConnection call
 * builds a new connection.
 */
using System.Buffers;
using App.Providers;
using Castle.DynamicProxy;
using Microsoft.Extensions.Logging;
using MQTTnet;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace BRADENOR.Services.Bridge
{
    public abstract class BridgeService
    {
        /// <summary>
        /// Cached connection; null means none has been built yet or the service was invalidated.
        /// </summary>
        private BridgeConnection _bridgeConnection;

        protected readonly IAesKeyManager _aesKeyManager;
        protected readonly IEncryptManager _encryptManager;
        protected ILogger<BridgeService> _logger;
        protected IAccountManager _accountManager;
        private ProxyGenerator _proxyGenerator;
        protected string _email;
        protected IMessageBus _eventAggregatorService;
        protected CertificateLocator _secsetProv;
        /// <summary>
        /// Generated once per instance, so connections rebuilt after invalidation reuse the same
        /// client id.
        /// </summary>
        private readonly Guid _userId = Guid.NewGuid();

        public BridgeService(CertificateLocator secureSettingsProvider, IAesKeyManager aesKeyManager, IEncryptManager encryptManager, ILogger<BridgeService> logger, IAccountManager accountManager, ProxyGenerator proxyGen, IMessageBus eventAggregator)
        {
            _logger = logger;
            _aesKeyManager = aesKeyManager;
            _encryptManager = encryptManager;
            _accountManager = accountManager;
            _proxyGenerator = proxyGen;
            _eventAggregatorService = eventAggregator;
            _secsetProv = secureSettingsProvider;
        }

        public virtual async Task<BridgeConnection> GetBridgeConnection()
        {
            if (_bridgeConnection == null)
            {
                var connection = new BridgeConnection(_userId.ToString(), _email, _secsetProv, _logger, _proxyGenerator, _eventAggregatorService);
                connection.Connect().GetAwaiter().GetResult();

                var startMessage = new BridgeMessage { Type = MessageType.START, PayLoad = "" };
                await connection.SendMessage(BridgeTools.Serialize(startMessage));
                // Cached only after connecting and sending START succeed, so if either throws the
                // field stays null and the next call tries again.
                _bridgeConnection = connection;

                _bridgeConnection.Listen(async (MqttApplicationMessageReceivedEventArgs handler) =>
                {
                    try
                    {
                        var deserialMsg = BridgeTools.Deserialize(handler.ApplicationMessage.Payload.ToArray());
                        // A START from the peer triggers a resend of the last message; every other
                        // message type is ignored by this listener.
                        if (deserialMsg.Type == MessageType.START)
                        {
                            await _bridgeConnection.ReSendLastMessage();
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures while deserializing or resending are logged as warnings rather
                        // than thrown out of the handler.
                        _logger.LogWarning(e, "Error retrieving PublicKey or sending back confirmation Code");
                    }
                });
            }

            return _bridgeConnection;
        }

        public virtual async Task InvalidateService()
        {
            try
            {
                BridgeMessage msg = new BridgeMessage();
                msg.Type = MessageType.NONE;
                msg.PayLoad = "";
                await (await GetBridgeConnection()).Disconnect();
            }
            catch(Exception ex)
            {
                _logger.LogWarning(ex, "Was not able to Invalidate MQTT Connection");
            }
            finally
            {
                // Cleared in finally, so the cache is reset even when disconnecting fails and the
                // next GetBridgeConnection call always connects afresh.
                _bridgeConnection = null;
            }
        }
    }
}
