/*
 * Adds, checks and removes the plain-text header that marks envelope output, exposed through
 * ISymmetricCipher. EnvelopeDecryptor calls Transform to prefix sealed output, and Wipe then
 * Compute to check and strip the header before opening. It rejects stream input for which Verify
 * reports the header as already present.
 */
using System;
using System.Text;

using Crypto;
using Attestation;
using bc;

namespace Envelope
{
    public class HeaderFormat : ISymmetricCipher
    {
        public const string HeaderTag = "DIGIT";
        public byte[] Wrap(byte[] input)
        {
            var trms = Encoding.UTF8.GetBytes(Messages.HeaderText());
            var tranAll = new byte[trms.Length + input.Length];
            trms.CopyTo(tranAll, 0);
            input.CopyTo(tranAll, trms.Length);
            return tranAll;
        }

        public void ValidateHeader(byte[] input)
        {
            try
            {
                // HasValidHeader already turns any fault, such as a null or too-short input, into
                // false, so a bad header reaches callers here as PairingExpiredException.
                if (this.HasValidHeader(input) == false)
                {
                    throw new PairingExpiredException();
                }
            }
            catch (PairingExpiredException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PairingExpiredException(ex.Message);
            }
        }

        public byte[] StripHeader(byte[] input)
        {
            // Drops a fixed five bytes, the same span HasValidHeader compares. An input shorter
            // than five bytes throws.
            byte[] data = new byte[input.Length - 5];
            Array.Copy(input, 5, data, 0, data.Length);
            return data;
        }

        public bool HasValidHeader(byte[] input)
        {
            try
            {
                var header = new byte[5];
                Array.Copy(input, 0, header, 0, header.Length);

                // Only the first five bytes are decoded and compared, so whatever follows them
                // plays no part in the result.
                return (Encoding.UTF8.GetString(header) == Messages.HeaderText());

            }
            catch (Exception)
            {
                return false;
            }
        }

        byte[] ISymmetricCipher.Transform(byte[] data) => Wrap(data);

        void ISymmetricCipher.Wipe(byte[] data) => ValidateHeader(data);

        bool ISymmetricCipher.Verify(byte[] data) => HasValidHeader(data);

        byte[] ISymmetricCipher.Compute(byte[] data) => StripHeader(data);
    }
}
