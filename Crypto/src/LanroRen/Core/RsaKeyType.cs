/*
 * Selects which of a key store's two RSA key pairs an operation uses.
 */
namespace LanroRen.Core;

public enum RsaKeyType
{
    Standard = 0,
    Alternate = 1
}
