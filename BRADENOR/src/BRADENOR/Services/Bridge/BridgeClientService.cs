/*
 * Runs on the connector side of a pairing exchange over a bridge connection. It first waits for
 * the server's public key and answers with one message holding its AES key, prepared with that
 * public key, and a six-digit code encrypted with the same AES key. It then waits for a profile
 * encrypted with that key, decrypts it and hands it to the account manager. Both handlers share
 * the code and key fixed in the constructor, so a later profile can be read only by the instance
 * that answered the key message. Each handler must be registered before the matching message
 * arrives.
 */
using System.Buffers;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using Microsoft.Extensions.Logging;
using Castle.DynamicProxy;

namespace BRADENOR.Services.Bridge
{
    /// <summary>
    /// This Class is used on the connector machine and responds
    /// to the brider challenge
    /// </summary>
    public class BridgeClientService : BridgeService, IBridgeClientService {

        /// <summary>
        /// Set once per instance; the same value is shown locally through the key handler and sent
        /// encrypted to the server, where it is decrypted and passed to that side's callback.
        /// </summary>
        private string validationCode;
        private byte [] aeskey;

        public BridgeClientService(CertificateLocator configuration, IAesKeyManager aesManager, 
            IEncryptManager encryptManager, ILogger<BridgeService> logger, IAccountManager accountManager, ProxyGenerator proxygen, IMessageBus eventAggregator) 
            : base(configuration, aesManager, encryptManager, logger, accountManager, proxygen, eventAggregator)
        {
            // GetInt32 returns 0 to 999999, and PadLeft keeps the text at six digits, for example
            // 4217 becomes "004217".
            validationCode = RandomNumberGenerator.GetInt32(0, 1000000).ToString().PadLeft(6, '0');
            // Read once, so the code, the reply and the incoming profile all use this one key.
            aeskey = _aesKeyManager.GetKeyBytes();
        }

        /// <summary>
        /// here client register to receive profile to be added
        /// after confirmation code
        /// </summary>
        /// <param name="guiHandler"></param>
        /// <returns></returns>
        public async Task RegisterProfileReceived(Action<string> guiHandler)
        {
            // Listen adds a handler that sees every message on the topic, so each handler filters
            // by message type and ignores the rest.
            BridgeConnection bridgeConnection = await GetBridgeConnection(); 
            bridgeConnection.Listen(handler =>
            {
                try
                {
                    BridgeMessage responseMsg = BridgeTools.Deserialize(handler.ApplicationMessage.Payload.ToArray());
                    if (responseMsg.Type == MessageType.PROFIL)
                    {
                        // The payload is Base64 of ciphertext made with the key this instance
                        // sent, so only this instance can decrypt it.
                        byte[] encryptedProfileFromBridge = Convert.FromBase64String(responseMsg.PayLoad);
                        var profileString = Encoding.UTF8.GetString(_encryptManager.Decrypt(aeskey, encryptedProfileFromBridge));
                        // The GUI callback runs only if decoding, decryption and the key check all
                        // succeed; any exception is logged and the GUI is not notified.
                        _accountManager.CheckUserKeys(_accountManager.DeserializeUser(profileString));
                        guiHandler.Invoke("");
                    }
                }
                catch (Exception e)
                {
                    _logger.LogWarning(e, "Error retrieving PublicKey or sending back confirmation Code");
                }
                // The work is synchronous, so a completed task is returned to satisfy the handler
                // signature.
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Here the client register to receive the server public key
        /// so it can respond by a confirmation code challenge and 
        /// a encryption key with AES256
        /// </summary>
        /// <param name="pubKeyHandler"></param>
        /// <returns></returns>
        public async Task RegisterServerPublicKey(Action<String> pubKeyHandler)
        {
            BridgeConnection bridgeConnection = await GetBridgeConnection();
            bridgeConnection.Listen( async handler =>
           {      
                try {
                    BridgeMessage responseMsg = BridgeTools.Deserialize(handler.ApplicationMessage.Payload.ToArray());
                    if (responseMsg.Type == MessageType.PUBLICKEY) {
                        // The decoded key is wrapped in a one-element array because Encrypt takes
                        // an array here, and FirstOrDefault takes the single result.
                        string [] pubkey = { BridgeTools.FromB64String(responseMsg.PayLoad) };
                        var base64EncodedPubKey = _encryptManager.Encrypt(pubkey, aeskey).FirstOrDefault();
                        var encryptedCode = _encryptManager.Encrypt(aeskey, System.Text.Encoding.UTF8.GetBytes(validationCode));
                        // Both parts go in one payload, which the server splits again with
                        // AesAndCode.
                        BridgeMessage aesResponse = new() { Type = MessageType.CONFIRMATION_CODE, PayLoad = BridgeTools.AesAndCodePayload(base64EncodedPubKey, encryptedCode) };
                        // SendMessage also stores this text as the last message, so the connection
                        // can publish it again later.
                        await bridgeConnection.SendMessage(BridgeTools.Serialize(aesResponse));
                        // The code is handed to the caller only after the reply has been
                        // published.
                        pubKeyHandler.Invoke(validationCode);
                    }
                }
                catch (Exception e) {
                    _logger.LogWarning(e, "Error retrieving PublicKey or sending back confirmation Code");
                }
            });
        }
        /// <summary>
        /// Here the caller supplies the email; the server service instead reloads it from the
        /// account manager before each connection lookup.
        /// </summary>
        public void SetEmail(string email) { _email = email; }
    }

    
}
