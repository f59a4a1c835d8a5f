/*
 * Implements an IKeyUpgrade step for a profile with no KemKeyPair while the key manager is active:
 * it revokes the manager's key, then stores a pair resolved from the password.
 */
using System.Threading.Tasks;
using App.Configuration;
using BRADENOR.Models;

namespace BRADENOR.Services.KeyUpgrades;

public class KemKeyUpgrade : IKeyUpgrade
{
    private readonly EncryptionKey _keyManager;

    public KemKeyUpgrade(EncryptionKey keyManager)
    {
        _keyManager = keyManager;
    }

    public string Title => LocalizedStrings.GetKemUpgradeTitle();

    public string Message => LocalizedStrings.GetKemUpgradeMessage();

    public bool IsNeeded(UserProfile profile)
    {
        return profile.KemKeyPair == null && _keyManager.IsActive;
    }

    public void Generate(UserProfile profile, string password)
    {
        // Revoke runs before Resolve, so the stored pair comes from a call made after the
        // revocation.
        _keyManager.Revoke();
        profile.KemKeyPair = _keyManager.Resolve(password);
    }

    public Task<string> Complete(UserProfile profile)
    {
        // Finishes synchronously with only a message; nothing is saved here.
        return Task.FromResult(LocalizedStrings.GetKemUpgradeCompleted());
    }
}
