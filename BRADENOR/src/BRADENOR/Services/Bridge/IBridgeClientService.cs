/*
 * Client side of the bridge: profile and server-public-key callbacks, plus an email setter.
 */
namespace BRADENOR.Services.Bridge;

public interface IBridgeClientService : IBridgeService
{
    Task RegisterProfileReceived(Action<string> value);
    Task RegisterServerPublicKey(Action<string> value);
    void SetEmail(string email);
}
