using System.Text.Json;
using App.Providers;
using BRADENOR.Models;

namespace App.Drives;

/// <summary>
/// The user's contacts, kept as a JSON list in the contacts file of the profile folder. A contact
/// is the one of its e-mail (compared without case): adding it again replaces it.
/// </summary>
public class ContactManager : IContactManager
{
    public const string ContactsFileName = "contacts.json";

    private readonly FilePathProvider _filePathProvider;
    private readonly IUserDataService _userDataService;
    /// <summary>
    /// Guards both _contacts and the file; every read and write of either goes through it, one
    /// caller at a time.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// Null until the first Load. LockedAsync hands this cached list itself to the work, so edits
    /// change the cache even before Store runs.
    /// </summary>
    private List<Contact>? _contacts;

    public ContactManager(FilePathProvider filePathProvider, IUserDataService userDataService)
    {
        _filePathProvider = filePathProvider;
        _userDataService = userDataService;
    }

    private string GetContactsFilePath() => Path.Combine(_filePathProvider.GetDataFolderPath(), ContactsFileName);

    private static bool SameContact(Contact a, Contact b) => string.Equals(a.Email, b.Email, StringComparison.OrdinalIgnoreCase);

    /// <summary>A contact card file or text: one contact, or a JSON list of them.</summary>
    private static List<Contact> ReadCards(string json)
    {
        json = json.Trim();
        // After trimming, a leading '[' selects the list form. A single "null" card yields a list
        // holding null, which AddOrUpdateAsync skips.
        return json.StartsWith('[')
            ? JsonSerializer.Deserialize<List<Contact>>(json, ProfilePathProvider.GetJsonOptions()) ?? new List<Contact>()
            : new List<Contact> { JsonSerializer.Deserialize<Contact>(json, ProfilePathProvider.GetJsonOptions())! };
    }

    private List<Contact> Load()
    {
        string path = GetContactsFilePath();
        _contacts = File.Exists(path)
            ? JsonSerializer.Deserialize<List<Contact>>(File.ReadAllText(path), ProfilePathProvider.GetJsonOptions()) ?? new List<Contact>()
            : new List<Contact>();
        return _contacts;
    }

    private void Store(List<Contact> contacts)
    {
        File.WriteAllText(GetContactsFilePath(), JsonSerializer.Serialize(contacts, ProfilePathProvider.GetJsonOptions()));
        _contacts = contacts;
    }

    private async Task<T> LockedAsync<T>(Func<List<Contact>, T> work)
    {
        await _lock.WaitAsync();
        try
        {
            return work(_contacts ?? Load());
        }
        finally
        {
            _lock.Release();
        }
    }

    private Task AddOrUpdateAsync(IEnumerable<Contact> cards) => LockedAsync(contacts =>
    {
        // E-mail is the key, so cards without one cannot be matched and are skipped.
        foreach (Contact card in cards.Where(c => c != null && !string.IsNullOrWhiteSpace(c.Email)))
        {
            int index = contacts.FindIndex(c => SameContact(c, card));
            // A card without an Id keeps the Id of the contact it replaces. If a batch holds the
            // same e-mail twice, the later card replaces the earlier one.
            if (card.Id == Guid.Empty)
                card.Id = index >= 0 ? contacts[index].Id : Guid.NewGuid();
            if (index >= 0)
                contacts[index] = card;
            else
                contacts.Add(card);
        }
        Store(contacts);
        return true;
    });

    public Task ImportContactFromFile(string path) => AddOrUpdateAsync(ReadCards(File.ReadAllText(path)));

    public Task ImportContactFromScheme(string json) => AddOrUpdateAsync(ReadCards(json));

    public Task AddOrUpdateContact(Contact contact) => AddOrUpdateAsync(new[] { contact });

    public Task DeleteContact(Contact contact) => LockedAsync(contacts =>
    {
        contacts.RemoveAll(c => SameContact(c, contact));
        Store(contacts);
        return true;
    });

    public async Task<List<Contact>> GetAllContacts(bool forceRefresh)
    {
        await _lock.WaitAsync();
        try
        {
            // A copy is returned, so callers can change it without touching the cache.
            return new List<Contact>(forceRefresh || _contacts == null ? Load() : _contacts);
        }
        finally
        {
            _lock.Release();
        }
    }

    public Task SaveContacts(List<Contact> contactList) => LockedAsync(_ =>
    {
        // A null list stores an empty file; the list is copied so later edits by the caller do not
        // reach the cache.
        Store(new List<Contact>(contactList ?? new List<Contact>()));
        return true;
    });

    public Task<Contact?> GetUserToContact() => _userDataService.GetUserContact();

    /// <summary>Writes the contact's card to pathToRegister.</summary>
    public Task SaveContact(Contact contact, string pathToRegister) =>
        File.WriteAllTextAsync(pathToRegister, JsonSerializer.Serialize(contact, ProfilePathProvider.GetJsonOptions()));

    /// <summary>The contact whose e-mail the permission names; null when there is none.</summary>
    public Task<Contact> getContactPublickKey(ContactFilePermission filePermission) =>
        LockedAsync(contacts => contacts.FirstOrDefault(c => string.Equals(c.Email, filePermission?.Email, StringComparison.OrdinalIgnoreCase)));
}
