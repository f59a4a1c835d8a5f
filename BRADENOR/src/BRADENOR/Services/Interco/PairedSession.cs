using System;
using App.Configuration;
using LanroRen.Core.Interco;
using Org.BouncyCastle.Crypto;

namespace BRADENOR.Services.Interco
{
   /// <summary>
   /// A confirmed pairing with a platform: the pending pairing it came from, when it was confirmed
   /// and when it ends.
   /// </summary>
   public class PairedSession
   {
      private readonly PairingRecord _record;

      public PairedSession(PairingRecord record, DateTimeOffset pairedAt, DateTimeOffset expiresAt)
      {
         _record = record;
         PairedAt = pairedAt;
         ExpiresAt = expiresAt;
      }

      public PairingLink Link => _record.Link;
      public string Platform => _record.Link.Platform;
      public string SessionId => _record.SessionId;
      public string Email => _record.Email;
      public SessionPublicKey SessionKey => _record.SessionKey;
      public AsymmetricCipherKeyPair AccountKey => _record.AccountKey;
      public string CertificatePem => _record.CertificatePem;
      public string PairingTopic => _record.PairingTopic;
      /// <summary>Replies to the platform's requests go on the session's pairing topic.</summary>
      public string SessionTopic => _record.PairingTopic;
      public BridgeClient Connection => _record.Connection;
      public DateTimeOffset PairedAt { get; }
      public DateTimeOffset ExpiresAt { get; }

      public bool IsExpired(DateTimeOffset now) => now >= ExpiresAt;
   }
}
