/*
 * Lists the pairing failure reasons, from NoCertificate and an unreachable broker through unsent
 * or unacknowledged confirmation and expiry to Unexpected.
 */
namespace BRADENOR.Services.Interco
{
   public enum PairingFailure
   {
      NoCertificate,
      PlatformUnavailable,
      BrokerUnreachable,
      SessionKeyNotReceived,
      ConfirmationNotSent,
      ConfirmationNotAcknowledged,
      PairingExpired,
      Unexpected
   }
}
