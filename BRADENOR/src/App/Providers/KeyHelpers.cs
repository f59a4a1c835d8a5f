/*
 * Reads RSA public keys from PEM text and keeps only encryption keys whose key pair's public half
 * equals one of the given keys. It also disposes groups and joins a JSON object's top-level
 * property names with a separator from the string table.
 */
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using System.Text.Json;
using App.Localization2;

namespace App.Providers;

public static class KeyHelpers
{
    public static void DisposeAll(IEnumerable<GroupInfo> groups)
    {
        foreach (var group in groups)
        {
            group.Dispose();
        }
    }

    /// <summary>
    /// Null or empty text and any parse failure both return null, so bad PEM counts as no key.
    /// </summary>
    public static AsymmetricKeyParameter? ParsePublicKey(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        try
        {
            return BackupKeyEncryptor.ParseRsaPublicKeyPem(text);
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static bool HasMatchingKey(EncryptionKey key, IEnumerable<PublicKey> publicKeys)
    {
        // The cast throws if key is not a CertificateOptions, and a missing key pair means no
        // match.
        var publicKey = ((CertificateOptions)key).KeyPair?.Public;
        if (publicKey == null)
        {
            return false;
        }
        foreach (var item in publicKeys)
        {
            if (publicKey.Equals(ParsePublicKey(item.GetKey())))
            {
                return true;
            }
        }
        return false;
    }
    public static List<EncryptionKey> FilterByKeys(IEnumerable<EncryptionKey> keys, IEnumerable<PublicKey> publicKeys)
    {
        var list = new List<EncryptionKey>();
        // publicKeys is enumerated and reparsed once for each key.
        foreach (var item in keys)
        {
            if (HasMatchingKey(item, publicKeys))
            {
                list.Add(item);
            }
        }
        return list;
    }

    public static string ExtractJsonKeys(string json)
    {
        var list = new List<string>();
        using var doc = JsonDocument.Parse(json);
        // Only top-level names are read, so a non-object root yields an empty string, and
        // malformed JSON throws from Parse.
        if (doc.RootElement.ValueKind == JsonValueKind.Object)
        {
            foreach (var item in doc.RootElement.EnumerateObject())
            {
                list.Add(item.Name);
            }
        }
        return string.Join(StringTable.KeySeparator(), list);
    }
}
