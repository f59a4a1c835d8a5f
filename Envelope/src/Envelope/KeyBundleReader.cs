/*
 * Turns a JSON key bundle into PrivateKeyHolder objects, and decrypts archives into text. The
 * current classical PEM and the optional KEM PEM form one key. Each previous classical PEM pairs
 * with the previous KEM PEM at the same index. TryLoad builds each holder, skipping a missing
 * classical PEM and adding the KEM part only when HybridKeyWrapper reports support.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Crypto;
using Attestation;
using LanroRen.Core;

namespace Envelope;

/// <summary>
/// Reads private key bundles and decrypts protected text.
/// </summary>
public static class KeyBundleReader
{
    /// <summary>
    /// Case-insensitive matching lets bundle property names differ in case from the
    /// JsonPropertyName values.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private sealed class KeyBundleDto
    {
        [System.Text.Json.Serialization.JsonPropertyName("privateKeyPem")]
        public string? PrivateKeyPem { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("previousPrivateKeyPems")]
        public List<string>? PreviousPrivateKeyPems { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("kemPrivateKeyPem")]
        public string? KemPrivateKeyPem { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("previousKemPrivateKeyPems")]
        public List<string>? PreviousKemPrivateKeyPems { get; set; }
    }

    /// <summary>
    /// Decrypts an archive and returns its content as UTF-8 text.
    /// </summary>
    /// <param name="encryptedData">The encrypted archive data</param>
    /// <param name="opt">Attestation options for verification (optional)</param>
    /// <returns>The decrypted text, or null when no content key could be unwrapped</returns>
    public static string? ReadPrivateText(byte[] encryptedData, KeyConfiguration log, AttestationOptions? opt)
    {
        try
        {
            using MemoryStream ms = new MemoryStream(encryptedData);
            using DecryptingStream decryptStream = new DecryptingStream(ms,
                log, null, opt);
            using MemoryStream xs = new MemoryStream();
            // The first read inside CopyTo parses the archive and unwraps the key, so a
            // DecryptionException from that step is raised here and turned into null; other
            // exceptions propagate.
            decryptStream.CopyTo(xs);
            return System.Text.Encoding.UTF8.GetString(xs.ToArray());
        }
        catch (DecryptionException)
        {
            return null;
        }
    }

    public static List<PrivateKeyHolder> ReadAllKeys(string json)
    {
        List<PrivateKeyHolder> keys = new List<PrivateKeyHolder>();
        KeyBundleDto? parsed = Deserialize(json);
        // A JSON null literal deserialises to null and gives an empty list; malformed JSON throws
        // from the serializer, outside the try block.
        if (parsed == null) return keys;
        try {
            AddKey(keys, TryLoad(parsed.PrivateKeyPem, parsed.KemPrivateKeyPem));

            if (parsed.PreviousPrivateKeyPems != null)
                for (int i = 0; i < parsed.PreviousPrivateKeyPems.Count; i++)
                    AddKey(keys, TryLoad(parsed.PreviousPrivateKeyPems[i], Pick(parsed.PreviousKemPrivateKeyPems, i)));
        }
        catch (Exception) {
            foreach (PrivateKeyHolder key in keys)
                key.Dispose();
            throw;
        }
        return keys;
    }

    public static PrivateKeyHolder? ReadFirstKey(string json)
    {
        KeyBundleDto? parsed = Deserialize(json);
        if (parsed == null) return null;
        // Unlike ReadAllKeys, which would load a classical-only key, this returns null for a
        // bundle with a KEM PEM when hybrid keys are unsupported.
        if (!string.IsNullOrEmpty(parsed.KemPrivateKeyPem) && !HybridKeyWrapper.IsSupported) return null;
        return TryLoad(parsed.PrivateKeyPem, parsed.KemPrivateKeyPem);
    }

    private static KeyBundleDto? Deserialize(string json)
    {
        return System.Text.Json.JsonSerializer.Deserialize<KeyBundleDto>(json, JsonOptions);
    }

    private static void AddKey(List<PrivateKeyHolder> list, PrivateKeyHolder? key)
    {
        if (key != null) list.Add(key);
    }

    private static PrivateKeyHolder? TryLoad(string? classicalPem, string? kemPem)
    {
        if (string.IsNullOrEmpty(classicalPem)) return null;
        PrivateKeyHolder key = new PrivateKeyHolder();
        // Only an InvalidOperationException counts as an unreadable PEM and gives null; other
        // exceptions propagate.
        try { key.ImportKeyPem(classicalPem); }
        catch (InvalidOperationException) { key.Dispose(); return null; }

        if (!string.IsNullOrEmpty(kemPem) && HybridKeyWrapper.IsSupported) {
            // A failing KEM import disposes the partly loaded key and rethrows instead of
            // returning null.
            try { key.ImportPem(kemPem, null); }
            catch (Exception) { key.Dispose(); throw; }
        }

        return key;
    }

    private static string? Pick(List<string>? list, int i)
    {
        return list != null && i < list.Count ? list[i] : null;
    }
}
