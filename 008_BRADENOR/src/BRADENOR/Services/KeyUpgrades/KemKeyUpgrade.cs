using System.Threading.Tasks;
using App.Configuration;
using BRADENOR.Models;

namespace BRADENOR.Services.KeyUpgrades;

/// <summary>
/// Upgrade step that adds a key-exchange key pair to a profile that lacks one.
/// </summary>
public class KemKeyUpgrade : IKeyUpgrade
{
    private readonly CryptoContracts.EncryptionKey _keyManager;

    public KemKeyUpgrade(CryptoContracts.EncryptionKey keyManager)
    {
        _keyManager = keyManager;
    }

    public string Title => LocalizedStrings.GetKemUpgradeTitle();

    public string Message => LocalizedStrings.GetKemUpgradeMessage();

    public bool IsNeeded(UserProfile profile)
    {
        // Needed only when no pair exists yet and the key manager supports it, so an existing pair
        // is never replaced.
        return profile.KemKeyPair == null && _keyManager.SupportsKem();
    }

    public void Generate(UserProfile profile, string password)
    {
        // Preparation runs before generation; the new pair is stored on the profile.
        _keyManager.PrepareKemGeneration();
        profile.KemKeyPair = _keyManager.GenerateKemKeyPair(password);
    }

    public Task<string> Complete(UserProfile profile)
    {
        return Task.FromResult(LocalizedStrings.GetKemUpgradeCompleted());
    }
}
