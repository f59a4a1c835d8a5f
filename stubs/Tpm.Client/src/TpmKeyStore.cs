// Stand-in for the unavailable Tpm.Client package: a plain software device in place of the TPM chip.
// Each named key is 32 random bytes kept in a file of the device folder (setting TPM_STANDIN_DIR,
// else the user's local application data); Encrypt/Decrypt use AES-GCM with that key, and refuse once
// the key is disposed.
using System.Security.Cryptography;

namespace Tpm.Client
{
    /// <summary>A key held by the device.</summary>
    public interface ITpmKey : IDisposable
    {
        byte[] Encrypt(byte[] data);
        byte[] Decrypt(byte[] data);
    }

    /// <summary>The device's key store.</summary>
    public interface ITpmKeyStore : IDisposable
    {
        /// <summary>The key of that name; it is created on first use.</summary>
        ITpmKey GetKey(string name);
    }

    public static class TpmKeyStoreFactory
    {
        public const string DirectorySetting = "TPM_STANDIN_DIR";

        internal static string DeviceDirectory =>
            Environment.GetEnvironmentVariable(DirectorySetting) is { Length: > 0 } dir
                ? dir
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tpm-standin");

        /// <summary>The software device is always present.</summary>
        public static bool IsTpmAvailable() => true;

        public static ITpmKeyStore Create() => new SoftwareKeyStore(DeviceDirectory);
    }

    internal sealed class SoftwareKeyStore : ITpmKeyStore
    {
        private readonly string _directory;

        public SoftwareKeyStore(string directory)
        {
            _directory = directory;
        }

        public ITpmKey GetKey(string name)
        {
            Directory.CreateDirectory(_directory);
            string path = Path.Combine(_directory, Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(name))) + ".key");
            if (!File.Exists(path))
            {
                File.WriteAllBytes(path, RandomNumberGenerator.GetBytes(32));
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
            return new SoftwareKey(File.ReadAllBytes(path));
        }

        public void Dispose()
        {
        }
    }

    internal sealed class SoftwareKey : ITpmKey
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private readonly byte[] _key;
        private bool _disposed;

        public SoftwareKey(byte[] key)
        {
            _key = key;
        }

        /// <summary>nonce || tag || ciphertext.</summary>
        public byte[] Encrypt(byte[] data)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            byte[] result = new byte[NonceSize + TagSize + data.Length];
            RandomNumberGenerator.Fill(result.AsSpan(0, NonceSize));
            using var aes = new AesGcm(_key, TagSize);
            aes.Encrypt(result.AsSpan(0, NonceSize), data, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
            return result;
        }

        /// <summary>Throws CryptographicException when the data was not encrypted by this key.</summary>
        public byte[] Decrypt(byte[] data)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (data.Length < NonceSize + TagSize)
                throw new CryptographicException();
            byte[] result = new byte[data.Length - NonceSize - TagSize];
            using var aes = new AesGcm(_key, TagSize);
            aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), result);
            return result;
        }

        public void Dispose()
        {
            Array.Clear(_key);
            _disposed = true;
        }
    }
}
