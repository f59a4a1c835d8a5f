using System.Collections.Generic;

namespace App.Configuration
{
    public sealed class CompositeKeyResolver : CryptoContracts.IGroupFilter
    {
        private readonly CryptoContracts.IGroupFilter[] _resolvers;

        public CompositeKeyResolver(params CryptoContracts.IGroupFilter[] resolvers)
        {
            _resolvers = resolvers;
        }

        /// <summary>
        /// Tries each resolver in turn and returns the keys of the first one that yields any,
        /// without asking the later ones. If none yields a key, the list is empty.
        /// </summary>
        public IEnumerable<CryptoContracts.EncryptionKey> A(IEnumerable<CryptoContracts.PublicKey> publicKeys)
        {
            var keys = new List<CryptoContracts.EncryptionKey>();
            foreach (var resolver in _resolvers)
            {
                keys.AddRange(resolver.A(publicKeys));
                if (keys.Count > 0)
                {
                    return keys;
                }
            }
            return keys;
        }
    }
}
