/*
 * Normalizes text to trimmed lowercase ASCII, then compares or SHA-256 hashes the result;
 * KeyBytesProvider hands out keys from HybridKeyWrapper.GenerateAesKey.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Attestation;
using bc;
using Support;

namespace Crypto;

public static class TextNormalizer {
        public static string Normalize(string value) {
                if (value == null) {
                        return string.Empty;
                }

                string trimmed = value.Trim();
                // Non-ASCII text collapses to the empty string, the same as null, so it never
                // matches or hashes.
                if (!Ascii.IsValid(trimmed.AsSpan()))
                {
                        return string.Empty;
                }

                return trimmed.ToLowerInvariant();
        }

        public static bool AreEquivalent(string left, string right) {
                string normalized = Normalize(left);
                // An empty normalized left side is never equivalent, so two nulls compare false,
                // while " AbC " and "abc" compare true.
                return normalized.Length > 0 && normalized == Normalize(right);
        }

        public static string ComputeHash(string value) {
                string normalized = Normalize(value);
                if (normalized.Length == 0) {
                        throw new System.ArgumentException(Messages.EmptyValue(), Messages.ValueParameter());
                }

                // The result is 64 lowercase hex characters.
                return System.Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.ASCII.GetBytes(normalized)));
        }
}

public class KeyBytesProvider : IKeyMaterial {
        public byte[] GetBytes() {
                return HybridKeyWrapper.GenerateAesKey();
        }

        byte[] IKeyMaterial.GetKeyBytes() => GetBytes();
}
