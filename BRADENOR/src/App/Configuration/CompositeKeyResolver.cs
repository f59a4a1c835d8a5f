/*
 * Asks several recipient resolvers in order and returns the keys from the first resolver that
 * yields any.
 */
using System.Collections.Generic;

namespace App.Configuration
{
    public sealed class CompositeKeyResolver : IGroupFilter
    {
        private readonly IGroupFilter[] _resolvers;

        public CompositeKeyResolver(params IGroupFilter[] resolvers)
        {
            _resolvers = resolvers;
        }

        public IEnumerable<EncryptionKey> A(IEnumerable<PublicKey> publicKeys)
        {
            var keys = new List<EncryptionKey>();
            foreach (var resolver in _resolvers)
            {
                keys.AddRange(resolver.ResolveRecipients(publicKeys));
                // Later resolvers run only while nothing has been found. If every resolver yields
                // nothing, the result is an empty list.
                if (keys.Count > 0)
                {
                    return keys;
                }
            }
            return keys;
        }

        IEnumerable<EncryptionKey> IGroupFilter.ResolveRecipients(IEnumerable<PublicKey> items) => A(items);
    }
}
