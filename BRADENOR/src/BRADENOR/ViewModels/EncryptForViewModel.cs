using System.Collections.ObjectModel;
using App.Providers;
using BRADENOR.Models;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The "encrypt for" popup: the contacts a file can be encrypted for. It opens on a local file
    /// given on the command line, or on a drive item chosen in the file browser. Its view builds
    /// its bindings from hidden names, so only the members its callers use are here.
    /// </summary>
    public class EncryptForViewModel : ViewModelBase
    {
        private readonly IContactManager _contactManager;
        private readonly IMessageBus _messageBus;
        private readonly ILogger _logger;
        private List<ContactFilePermission> _contacts = new();
        private ObservableCollection<ContactFilePermission> _tempAddableContacts = new();

        /// <summary>For a local file, given by its path.</summary>
        public EncryptForViewModel(ILoggerFactory loggerFactory, string filePath, AppServiceProvider serviceProvider, IMessageBus messageBus, FileManager exportService)
        {
            _logger = loggerFactory.CreateLogger<EncryptForViewModel>();
            _contactManager = serviceProvider.GetContactManager();
            _messageBus = messageBus;
            FilePath = filePath;
        }

        /// <summary>For a drive item, given by its id.</summary>
        public EncryptForViewModel(IContactManager contactManager, string fileId, AppServiceProvider serviceProvider, IMessageBus messageBus, FileManager fileManager)
        {
            _logger = serviceProvider.GetLogger<EncryptForViewModel>();
            _contactManager = contactManager;
            _messageBus = messageBus;
            FileId = fileId;
        }

        public string FilePath { get; }

        public string FileId { get; }

        /// <summary>The contacts that can still be chosen.</summary>
        public ObservableCollection<ContactFilePermission> TempAddableContacts
        {
            get => _tempAddableContacts;
            private set => this.RaiseAndSetIfChanged(ref _tempAddableContacts, value);
        }

        /// <summary>The contacts chosen.</summary>
        public ObservableCollection<ContactFilePermission> SelectedContacts { get; } = new();

        /// <summary>
        /// Reads the contacts; each with an e-mail and a public key can be chosen.
        /// </summary>
        public async Task launch()
        {
            var contacts = await _contactManager.GetAllContacts(false);
            _contacts = contacts
                .Where(c => !string.IsNullOrEmpty(c.Email) && !string.IsNullOrEmpty(c.PublicKey))
                .Select(c => new ContactFilePermission { Email = c.Email, DisplayName = c.Name, Roles = "read" })
                .ToList();
            _logger.LogInformation("Encrypt for: {Count} contacts can be chosen", _contacts.Count);
            populateTempAddableContacts();
        }

        /// <summary>
        /// The contacts not chosen yet.
        /// </summary>
        public void populateTempAddableContacts()
        {
            TempAddableContacts = new ObservableCollection<ContactFilePermission>(
                _contacts.Where(c => !SelectedContacts.Any(s => s.Email == c.Email)));
        }
    }
}

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Hands an "encrypt for" popup made by the file browser to the main window, which shows it.
    /// </summary>
    public class EncryptViewModelCreateEvent
    {
        private readonly EncryptForViewModel _encryptForViewModel;

        public EncryptViewModelCreateEvent(EncryptForViewModel encryptForViewModel)
        {
            _encryptForViewModel = encryptForViewModel;
        }

        public EncryptForViewModel GetEncryptForViewModel() => _encryptForViewModel;
    }
}
