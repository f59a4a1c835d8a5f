using BRADENOR.Models;
using BrireBex.Core.Entity;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Puts a file's drive permissions beside the user's contacts for the share popup: who has
    /// access, who can still be added, which public keys the file is to be encrypted for, and
    /// which recipients are guests outside the contacts.
    /// </summary>
    public class ContactFilePermissionManager
    {
        private readonly UserConnection _userConnection;

        public ContactFilePermissionManager(UserConnection userConnection)
        {
            _userConnection = userConnection;
        }

        /// <summary>
        /// The file's drive permissions other than the owner's own, each named after the contact
        /// with the same e-mail; a permission no contact matches keeps a null display name.
        /// </summary>
        public async Task<List<ContactFilePermission>> FilterPermissionsWithRecipients(List<Contact> contacts, DriveFileEntity file)
        {
            var permissions = await _userConnection.DriveClient.GetPermissionsAsync(file) ?? new List<FilePermissionEntity>();
            string ownEmail = _userConnection.AccessToken?.Email;
            return permissions
                .Where(p => !string.IsNullOrEmpty(p.Email) && !string.Equals(p.Email, ownEmail, StringComparison.OrdinalIgnoreCase))
                .Select(p => new ContactFilePermission
                {
                    Id = p.Id,
                    Type = p.Type,
                    Kind = p.Kind,
                    Email = p.Email,
                    Roles = p.Roles,
                    DisplayName = contacts.FirstOrDefault(c => MatchesEmail(c, p.Email))?.Name
                })
                .ToList();
        }

        /// <summary>
        /// The contacts not yet among the permissions, as rows that can be added.
        /// </summary>
        public List<ContactFilePermission> GetAddableContacts(List<Contact> contacts, List<ContactFilePermission> permissions)
        {
            return contacts
                .Where(c => !string.IsNullOrEmpty(c.Email) && !permissions.Any(p => MatchesEmail(c, p.Email)))
                .Select(c => new ContactFilePermission
                {
                    Email = c.Email,
                    DisplayName = c.Name,
                    Roles = FilePermissionEntity.ACCESS_READ
                })
                .ToList();
        }

        /// <summary>
        /// The public keys of the contacts that have a permission and may open the file.
        /// </summary>
        public List<PublicKey> FilterContactsListBasedOnPermission(List<ContactFilePermission> permissions, List<Contact> contacts)
        {
            return contacts
                .Where(c => !string.IsNullOrEmpty(c.PublicKey)
                            && permissions.Any(p => p.CanOpen && MatchesEmail(c, p.Email)))
                .Select(c => ToPublicKey(c))
                .ToList();
        }

        /// <summary>
        /// A contact's keys as a file's recipient list names them: the RSA key, then the ML-KEM
        /// key when the contact has one.
        /// </summary>
        private static PublicKey ToPublicKey(Contact contact)
        {
            var key = new PublicKey();
            key.SetKey(contact.PublicKey);
            key.SetValue(contact.KyberPublicKey);
            return key;
        }

        public static bool IsGuestInvite(ContactFilePermission permission) => permission.IsGuestInvite;

        public static string[] GetGuestEmails(IEnumerable<ContactFilePermission> permissions)
        {
            return permissions.Where(IsGuestInvite).Select(p => p.Email).Where(e => !string.IsNullOrEmpty(e)).ToArray();
        }

        /// <summary>
        /// A contact matches by its own e-mail or by one of its drive e-mails.
        /// </summary>
        private static bool MatchesEmail(Contact contact, string email)
        {
            return string.Equals(contact.Email, email, StringComparison.OrdinalIgnoreCase)
                   || (contact.driveMails?.Any(m => string.Equals(m.mail, email, StringComparison.OrdinalIgnoreCase)) ?? false);
        }
    }
}
