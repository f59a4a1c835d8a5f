/*
 * Pairs a user profile with contacts and an access token, each held as a string.
 */
namespace BRADENOR.Models
{
    public class EncryptUser
    {
        public UserProfile UserProfile { get; set; }
        public string EncryptContacts { get; set; }
        public string EncryptAccessToken { get; set; }
    }
}
