/*
 * Produces random strings by drawing each character uniformly, with SecureRandom, from the
 * alphabet returned by Messages.aX(), and exposes this through ICodeGenerator.
 */
using System;
using Crypto;
using bc;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace Attestation;

public class RandomStringGenerator : ICodeGenerator
{
    public string GenerateRandomString(int length) {
        if (length < 1)
            throw new Exception(Messages.aw());

        var rng = new SecureRandom();

        var caratteri = Messages.aX();
        int lunghezzaIniziali = caratteri.Length;
        char[] iniziali = new char[length];
        // rng.Next(n) returns 0 to n-1, so every index is in range; for example, length 6 makes
        // six independent draws.
        for (int i = 0; i < length; i++)
            iniziali[i] = caratteri[rng.Next(lunghezzaIniziali)];

        return new(iniziali);
    }

    string ICodeGenerator.GenerateCode(int length) => GenerateRandomString(length);
}
