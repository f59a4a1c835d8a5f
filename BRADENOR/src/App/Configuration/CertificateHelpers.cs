using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using App.Providers;
using BrireBex.Core.Entity;
using BRADENOR.Models;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace App.Configuration;

/// <summary>
/// Reads the account certificate (PEM text) and builds certificate requests.
/// </summary>
public static class CertificateHelper
{
    private static X509Certificate2? Read(string? certificatePem)
    {
        if (string.IsNullOrWhiteSpace(certificatePem))
            return null;
        try
        {
            return X509Certificate2.CreateFromPem(certificatePem.Trim());
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    private static string? GetAttribute(X500DistinguishedName name, string oid)
    {
        foreach (X500RelativeDistinguishedName part in name.EnumerateRelativeDistinguishedNames())
        {
            if (part.GetSingleElementType().Value == oid)
                return part.GetSingleElementValue();
        }
        return null;
    }

    /// <summary>The OU of the certificate's subject (the organisation id); null without one.</summary>
    public static string? GetSubjectOrganizationalUnit(string? certificatePem)
    {
        using var certificate = Read(certificatePem);
        return certificate == null ? null : GetAttribute(certificate.SubjectName, "2.5.4.11");
    }

    public static bool HasGuidOrganizationalUnit(string? certificatePem) => Guid.TryParse(GetSubjectOrganizationalUnit(certificatePem), out _);

    /// <summary>The issuer's CN; null without one.</summary>
    public static string? GetIssuerCommonName(string? certificatePem)
    {
        using var certificate = Read(certificatePem);
        return certificate == null ? null : GetAttribute(certificate.IssuerName, "2.5.4.3");
    }

    /// <summary>Whole days left before the certificate expires (negative once expired); -1 without one.</summary>
    public static int GetDaysUntilExpiry(string? certificatePem)
    {
        using var certificate = Read(certificatePem);
        return certificate == null ? -1 : (int)Math.Floor((certificate.NotAfter.ToUniversalTime() - DateTime.UtcNow).TotalDays);
    }

    /// <summary>
    /// True when the certificate is within its validity dates, certifies publicKey and names email
    /// (its subject e-mail, or its CN), compared without case.
    /// </summary>
    public static bool IsCertificateValidFor(string? certificatePem, AsymmetricKeyParameter publicKey, string? email)
    {
        using var certificate = Read(certificatePem);
        if (certificate == null || publicKey == null || string.IsNullOrWhiteSpace(email))
            return false;
        DateTime now = DateTime.Now;
        if (now < certificate.NotBefore || now > certificate.NotAfter)
            return false;
        if (!DotNetUtilities.FromX509Certificate(certificate).GetPublicKey().Equals(publicKey))
            return false;
        string? subjectEmail = GetAttribute(certificate.SubjectName, "1.2.840.113549.1.9.1") ?? GetAttribute(certificate.SubjectName, "2.5.4.3");
        return string.Equals(subjectEmail, email.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A PKCS#10 request for the key pair, with the user's e-mail as e-mail and CN and the request
    /// id as OU.
    /// </summary>
    public static string GenerateCsrPem(AsymmetricCipherKeyPair keyPair, string username, string requestId)
        => new Crypto.CertificateRequestBuilder().BuildCsrPem(keyPair, username, string.Empty, string.Empty, requestId, username, string.Empty);
}

/// <summary>
/// Turns the account certificate into the forms a TLS client needs.
/// </summary>
public static class CertificateUtil
{
    /// <summary>The DER bytes of the PEM certificate; null for no text.</summary>
    public static byte[]? PemToDer(string? certificatePem)
    {
        if (string.IsNullOrWhiteSpace(certificatePem))
            return null;
        using var certificate = X509Certificate2.CreateFromPem(certificatePem.Trim());
        return certificate.RawData;
    }

    /// <summary>
    /// The certificate with the key pair's private key attached; ArgumentException when the text
    /// is no certificate or the key is not the certificate's.
    /// </summary>
    public static X509Certificate2 CreatePfxWithKey(string certificatePem, AsymmetricCipherKeyPair keyPair)
    {
        if (string.IsNullOrWhiteSpace(certificatePem) || keyPair == null)
            throw new ArgumentException(nameof(certificatePem));
        X509Certificate2 certificate;
        try
        {
            certificate = X509Certificate2.CreateFromPem(certificatePem.Trim());
        }
        catch (CryptographicException ex)
        {
            throw new ArgumentException(ex.Message, nameof(certificatePem), ex);
        }
        using (certificate)
        using (RSA rsa = RSA.Create(DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)keyPair.Private)))
        using (X509Certificate2 withKey = certificate.CopyWithPrivateKey(rsa))
        {
            // Exported and read back so the key is held by the certificate itself, not by the RSA
            // object disposed here.
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
        }
    }
}

/// <summary>
/// Adds what the organisation's settings (CertificateLocator) say to keys and certificates.
/// </summary>
public static class RecipientKeyExtensions
{
    /// <summary>Setting holding the organisation's recovery public key (RSA PEM).</summary>
    public const string OrganizationPublicKeySetting = "organizationPublicKey";

    /// <summary>Setting holding the certificates (PEM) of the authorities that sign attestations.</summary>
    public const string AuthorityCertificatesSetting = "authorityCertificates";

    /// <summary>
    /// The recipients, plus the organisation's recovery key when the settings hold one, so the
    /// organisation can still open what is encrypted.
    /// </summary>
    public static async Task<PublicKey[]> GetPublicKeysAsync(CertificateLocator certificateLocator, IEnumerable<PublicKey> recipients)
    {
        var result = (recipients ?? Enumerable.Empty<PublicKey>()).Where(r => r != null).ToList();
        var data = certificateLocator == null ? null : await certificateLocator.GetLicenseDataAsync();
        if (data != null && data.TryGetValue(OrganizationPublicKeySetting, out var pem) && !string.IsNullOrWhiteSpace(pem)
            && result.All(r => r.GetKey() != pem))
        {
            var organizationKey = new PublicKey();
            organizationKey.SetKey(pem);
            result.Add(organizationKey);
        }
        return result.ToArray();
    }

    /// <summary>The authority certificates the settings hold; empty when none.</summary>
    public static async Task<X509Certificate2Collection> GetCertificatesAsync(CertificateLocator certificateLocator)
    {
        var certificates = new X509Certificate2Collection();
        var data = certificateLocator == null ? null : await certificateLocator.GetLicenseDataAsync();
        if (data != null && data.TryGetValue(AuthorityCertificatesSetting, out var pem) && !string.IsNullOrWhiteSpace(pem))
            certificates.ImportFromPem(pem);
        return certificates;
    }

    /// <summary>
    /// The organisation id: the OU of the certificate when it is a GUID, else the settings'
    /// organizationId; null when neither is one.
    /// </summary>
    public static async Task<Guid?> GetGuidAsync(CertificateLocator certificateLocator, string? certificatePem)
    {
        if (Guid.TryParse(CertificateHelper.GetSubjectOrganizationalUnit(certificatePem), out var fromCertificate))
            return fromCertificate;
        var data = certificateLocator == null ? null : await certificateLocator.GetLicenseDataAsync();
        return data != null && data.TryGetValue(App.Drives.LicenseClient.OrganizationIdKey, out var id) && Guid.TryParse(id, out var fromSettings)
            ? fromSettings
            : null;
    }
}

public static class DriveFileExtensions
{
    /// <summary>True for a file (not a folder) whose name ends with the encrypted-file extension.</summary>
    public static bool HasAcceptedExtension(DriveFileEntity file)
        => file?.Name != null && !file.IsFolder && file.Name.EndsWith(Constants.dotcyd, StringComparison.OrdinalIgnoreCase);

    /// <summary>The same item as the file browser shows it (its display name and icon).</summary>
    public static DisplayableDriveFileEntity ToDisplayable(DriveFileEntity file) => new DisplayableDriveFileEntity
    {
        Id = file.Id, Name = file.Name, Size = file.Size, MimeType = file.MimeType, IsFolder = file.IsFolder,
        IsShared = file.IsShared, OwnerMail = file.OwnerMail, LastModifyingUsername = file.LastModifyingUsername,
        LastModifyingDatetime = file.LastModifyingDatetime, Extension = file.Extension, CreationDate = file.CreationDate,
        ParentId = file.ParentId, RemoteItemId = file.RemoteItemId, ParentReferenceDriveId = file.ParentReferenceDriveId,
        Childrens = file.Childrens
    };
}
