/*
 * Server side of the bridge: confirmation-code callback, posting the public key, sending the
 * profile.
 */
using BRADENOR.Models;

namespace BRADENOR.Services.Bridge;

public interface IBridgeServerService : IBridgeService
{
    Task RegisterConfirmationCode(Action<string> value);
    Task PostPublicKey();
    Task SendProfile();
}
