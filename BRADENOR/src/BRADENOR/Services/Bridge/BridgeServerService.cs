/*
 * Runs on the side that already holds the account. It publishes the account's public key, then
 * waits for the CONFIRMATION_CODE reply. From that reply it recovers the peer's AES key with the
 * private key and decrypts the six-digit code for its callback. SendProfile encrypts the exported
 * profile with that recovered key, so it depends on a reply having been handled first. Before each
 * connection lookup, the email is reloaded from the account manager.
 */
using System.Buffers;
using System;
using System.Text;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using Core;
using Microsoft.Extensions.Logging;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using MQTTnet;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Castle.DynamicProxy;

namespace BRADENOR.Services.Bridge
{
    public class BridgeServerService : BridgeService, IBridgeServerService {

        private Byte [] aeskey;

        public BridgeServerService(CertificateLocator configuration, IAesKeyManager aesKeyManager,
            IEncryptManager encryptManager, ILogger<BridgeService> logger, IAccountManager accountManager, ProxyGenerator proxyGen, IMessageBus eventAggregator)
            : base(configuration, aesKeyManager, encryptManager, logger, accountManager, proxyGen, eventAggregator)
        {

        }

        /// <summary>
        ///  publishe la clé pour initier la connexion
        /// </summary>
        /// <returns></returns>
        public async Task PostPublicKey()
        {
            // The key is sent as Base64, which the client decodes with FromB64String.
            BridgeMessage msg = new BridgeMessage()
            {
                Type = MessageType.PUBLICKEY,
                PayLoad = BridgeTools.ToB64String(_accountManager.GetPublicKey())
            };
            var serializedMsg = BridgeTools.Serialize(msg);
            _logger.LogInformation(" serialized message : " + serializedMsg);

            var connection = await GetBridgeConnection();
            // Because of the retain flag, the broker keeps this message for a client that
            // subscribes later.
            connection.SendMessage(serializedMsg);
        }

        /// <summary>
        /// Publishes a code that shall be shown on the client machine
        /// meaning the cliet is requesting a connection...
        /// </summary>
        /// <returns></returns>
        public async Task RegisterConfirmationCode(Action<String> value)
        {
            var connection = await GetBridgeConnection();
            connection.Listen(handler =>
            {
                try
                {
                    BridgeMessage responseMsg = BridgeTools.Deserialize(handler.ApplicationMessage.Payload.ToArray());
                    if (responseMsg.Type == MessageType.CONFIRMATION_CODE)
                    {
                        (byte [] wrapKey, byte [] confirmationCode) = BridgeTools.AesAndCode(responseMsg.PayLoad);
                        // The wrapped key is decrypted with the account's private key, and the
                        // result replaces the shared field that SendProfile uses.
                        aeskey = _encryptManager.Decrypt(_accountManager.GetPrivateKey(), new byte[][] { wrapKey });
                        byte[] decryptedConfirmationCode = _encryptManager.Decrypt(aeskey, confirmationCode);
                        // The callback receives the code text, for example "004217"; comparing it
                        // with the code shown on the client is left to the caller.
                        value.Invoke(Encoding.UTF8.GetString(decryptedConfirmationCode));
                    }
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Error retrieving Confirm code or AES KEY ");
                    // A failed reply is logged and also published as a lost broker connection.
                    _eventAggregatorService.Publish(new BrokerConnectionLost());
                }
                return Task.CompletedTask;
            });
        }


        /// <summary>
        /// The email is reloaded on every call, before the base lookup runs.
        /// </summary>
        public override async Task<BridgeConnection> GetBridgeConnection() {
            _email = _accountManager.GetEmail();
            return await base.GetBridgeConnection(); 
        }

        /// <summary>
        /// here is the code sending the prrfile back to the client
        /// </summary>
        /// <returns></returns>
        public async Task SendProfile()
        {
            // Any failure, including running before a key has been received, is logged and not
            // rethrown, so the caller gets no signal that the profile was not sent.
            try
            {
                var jsonProfile = await _accountManager.ExportUserAsync();
                var encryptedProfile = _encryptManager.Encrypt(aeskey, System.Text.Encoding.UTF8.GetBytes(jsonProfile));
                // sending profil
                BridgeMessage msg = new BridgeMessage()
                {
                    Type = MessageType.PROFIL,
                    PayLoad = Convert.ToBase64String(encryptedProfile)
                };
                var connection = await GetBridgeConnection();
                await connection.SendMessage(BridgeTools.Serialize(msg));
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Error sending profile ");
            }
        }


    }



}
