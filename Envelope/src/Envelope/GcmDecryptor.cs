/*
 * Wraps a BouncyCastle AES-GCM cipher in the ICryptoTransform interface so that ICryptoTransform
 * callers can drive it. The cipher is set up for decryption with the given nonce, a 128-bit tag
 * and no associated data. TransformBlock streams bytes through ProcessBytes, and
 * TransformFinalBlock finishes the message, where DoFinal checks the tag.
 */
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Engines;

namespace Envelope;

/// <summary>
/// Provides a cryptographic transformation for AES decryption in GCM mode.
/// </summary>
public class GcmDecryptor : ICryptoTransform
{
    private readonly byte[] nonce;
    private KeyParameter keyParam;
    private readonly GcmBlockCipher cipher;
    public GcmDecryptor(
        byte[] nonce,
        KeyParameter keyParam)
    {
        this.nonce = nonce;
        this.keyParam = keyParam;
        GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
        AeadParameters parameters = new AeadParameters(this.keyParam, 128, this.nonce, null);
        cipher.Init(forEncryption: false, parameters);
        this.cipher = cipher;
    }
    /// <summary>
    /// The cipher is initialised once in the constructor, so one instance serves one message.
    /// </summary>
    public bool CanReuseTransform => false;
    public bool CanTransformMultipleBlocks => true;
    public int InputBlockSize => cipher.GetBlockSize();
    public int OutputBlockSize => cipher.GetBlockSize();
    public void Dispose()
    {
    }
    /// <summary>
    /// The count returned can be less than inputCount, because GCM decryption holds back trailing
    /// bytes that may be the tag.
    /// </summary>
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
    {
        return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    }
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
    {
        // In decrypt mode, GetOutputSize is the buffered plus new bytes minus the 16-byte tag, so
        // a 40-byte inputBuffer with nothing buffered gives 24.
        byte[] outBufBlock = new byte[cipher.GetOutputSize(inputBuffer.Length)];
        int procHere = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outBufBlock, 0);
        int len = cipher.DoFinal(outBufBlock, procHere);
        // Keeps only the bytes DoFinal and ProcessBytes produced.
        byte[] retVal = new byte[procHere + len];
        Array.Copy(outBufBlock, 0, retVal, 0, retVal.Length);
        return retVal;
    }
}
