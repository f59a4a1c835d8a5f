/*
 * Adapts BouncyCastle's AES-GCM encryption to the .NET ICryptoTransform interface so it can drive
 * a CryptoStream. The constructor sets up the cipher once. TransformBlock streams bytes through
 * it, and TransformFinalBlock flushes what is still held and appends the authentication tag.
 */
namespace Envelope
{
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Modes;
    using Org.BouncyCastle.Crypto.Parameters;
    using System.Security.Cryptography;
    public class GcmEncryptTransform : ICryptoTransform
    {
        private KeyParameter _kp;
        private readonly byte[] _nonce;

        public GcmEncryptTransform(byte[] nonce, KeyParameter kp)
        {
            _nonce = nonce;
            _kp = kp;
            GcmBlockCipher blockCipher = new GcmBlockCipher(new AesEngine());
            // 128 is the tag length in bits, so the final output ends with a 16-byte tag. No
            // associated data is authenticated, and the true passed to Init selects encryption.
            AeadParameters parameters = new AeadParameters(_kp, 128, _nonce, null);
            blockCipher.Init(true, parameters);
            this._gcmEngine = blockCipher;
        }

        public bool CanReuseTransform
        {
            get { return true; }

        }

        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        public int InputBlockSize
        {
            get { return 1; }
        }

        public int OutputBlockSize
        {
            get { return 1; }
        }
        private GcmBlockCipher _gcmEngine;

        public void Dispose()
        {

        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // GCM may hold bytes back internally, so the returned count of bytes written can be
            // smaller than inputCount.
            int num = _gcmEngine.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
            return num;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // The size covers the final input, any bytes the cipher still holds and the 16-byte
            // tag. For example, 10 new bytes with nothing held give an array of 26.
            var output = new byte[_gcmEngine.GetOutputSize(inputCount)];
            int len = _gcmEngine.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
            _gcmEngine.DoFinal(output, len);
            return output;
        }

    }

}
