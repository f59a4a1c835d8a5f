/*
 * Declares contact management: import from a file path or a JSON string, add, update, delete and
 * save contacts, list them with optional forced refresh, and fetch the user's contact.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BRADENOR.Models;

public interface IContactManager
{
    Task ImportContactFromFile(string path);
    Task ImportContactFromScheme(string json);
    Task DeleteContact(Contact contact);
    Task AddOrUpdateContact(Contact contact);
    Task<List<Contact>> GetAllContacts(bool forceRefresh);
    Task SaveContacts(List<Contact> contactList);
    Task<Contact?> GetUserToContact();
    Task SaveContact(Contact contact, string pathToRegister);
    /// <summary>
    /// Builds a Contact from a ContactFilePermission.
    /// </summary>
    Task<Contact> getContactPublickKey(ContactFilePermission filePermission);
}
