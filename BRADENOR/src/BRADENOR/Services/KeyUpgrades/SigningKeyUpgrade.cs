/*
 * Implements an IKeyUpgrade step for profiles whose SigKeyPair is null or empty. Generate imports
 * a key pair from the password and stores it on the profile. Complete then checks for a
 * certificate, looks it up through the locator and submits it through the CSR service. The
 * certificate is cleared and the profile saved only when that submission succeeds.
 */
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using BRADENOR.Models;
using LanroRen.Core;

namespace BRADENOR.Services.KeyUpgrades;

public class SigningKeyUpgrade : IKeyUpgrade
{
    private readonly EncryptionKey _keyManager;
    private readonly CsrService _csrService;
    private readonly CertificateLocator _secureSettingsProvider;
    private readonly IUserDataService _userConnectionModelManager;

    public SigningKeyUpgrade(
        EncryptionKey keyManager,
        CsrService csrService,
        CertificateLocator secureSettingsProvider,
        IUserDataService userConnectionModelManager)
    {
        _keyManager = keyManager;
        _csrService = csrService;
        _secureSettingsProvider = secureSettingsProvider;
        _userConnectionModelManager = userConnectionModelManager;
    }

    public string Title => LocalizedStrings.GetSigningUpgradeTitle();

    public string Message => LocalizedStrings.GetSigningUpgradeMessage();

    public bool IsNeeded(UserProfile profile)
    {
        return string.IsNullOrEmpty(profile.SigKeyPair);
    }

    public void Generate(UserProfile profile, string password)
    {
        // The key manager is cast to CertificateOptions to reach Import, which is given the
        // password and RsaKeyType.Alternate.
        profile.SigKeyPair = ((CertificateOptions)_keyManager).Import(password, RsaKeyType.Alternate);
    }

    public async Task<string> Complete(UserProfile profile)
    {
        // Without a certificate, this returns early, before any lookup or submission, and the
        // profile is left unchanged.
        if (!profile.HasCertificate())
            return LocalizedStrings.GetCertificateMissing();

        var certificate = await RecipientKeyExtensions.GetGuidAsync(_secureSettingsProvider, profile.Certificat);
        // The certificate is cleared and the profile saved only after the request succeeds, so a failed
        // submission leaves the profile with it.
        var result = await _csrService.SubmitCsrAsync(certificate);
        if (result)
        {
            profile.Certificat = null;
            _userConnectionModelManager.SaveProfile(profile);
        }

        // On success the message is formatted with the profile's email; on failure a fixed message
        // is returned and the certificate stays.
        return result ? string.Format(LocalizedStrings.GetCsrSubmitted(), profile.Email) : LocalizedStrings.GetCsrFailed();
    }
}
