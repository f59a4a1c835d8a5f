/*
 * Lists the bridge message kinds: CONFIRMATION_CODE, PROFIL, PUBLICKEY, NONE and START.
 */
namespace BRADENOR.Services.Bridge;

public enum MessageType
{
    CONFIRMATION_CODE,
    PROFIL,
    PUBLICKEY,
    NONE,
    START
}
