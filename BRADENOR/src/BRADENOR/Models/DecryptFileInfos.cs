
/*
 * Carries a file path together with arrays of public keys and remote AES entries.
 */
namespace BRADENOR.Models
{
    public class DecryptFileInfos
    {
        public string Path { get; set; }
        public PublicKey[] PublicKeys { get; set; }
        public RemoteAesEntry[] RemoteAesEntries { get; set; }
    }
}
