using System.Collections.ObjectModel;
using System.Reactive;
using Avalonia.Media;
using BRADENOR.Converters;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The contacts screen: the list of contacts, and the form that adds or edits one, with its
    /// e-mail addresses each tied to the drive they are used on.
    /// </summary>
    public class ContactViewModel : ViewModelBase, IContactViewModel
    {
        private readonly IContactManager _contactManager;
        private ObservableCollection<Contact> _contactsToDisplay = new();
        private Contact _activeContact;
        private bool _isPopUpVisible;
        private string _name;
        private string _phoneNumber;
        private string _note;
        private bool _errorPhoneNumber;
        private bool _isAddingMail;
        private string _mailToAdd;
        private DriveChoice _selectedCountryCode;

        public ContactViewModel(IContactManager contactManager)
        {
            _contactManager = contactManager;
            var drives = new DriveTypeConverter();
            // Each saved address is given the icon of the entry here whose name equals its drive;
            // an address on a drive not listed shows no icon.
            CountryCodes = new[] { "GoogleDrive", "MSOneDrive", "Nextcloud", "Nuage", "Desktop" }
                .Select(drive => new DriveChoice(drive, drives.GetDriveIcon(drive))).ToList();
            // The first drive is chosen for a new address until another is picked.
            _selectedCountryCode = CountryCodes[0];

            CloseCommand = ReactiveCommand.Create(CloseContactForm);
            AddMailCommand = ReactiveCommand.Create(() => { IsAddingMail = true; });
            // Drops the address being typed without adding it.
            LookupCommand = ReactiveCommand.Create(() =>
            {
                MailToAdd = null;
                IsAddingMail = false;
            });
            // Removes from the form only; the contact changes when saved.
            RemoveMailCommand = ReactiveCommand.Create<MailLine>(line => Mails.Remove(line));
            // WhenAnyValue sees CanSave change only because the Name and ErrorPhoneNumber setters
            // raise it.
            SaveCommand = ReactiveCommand.CreateFromTask(Save, this.WhenAnyValue(x => x.CanSave));
        }

        public ObservableCollection<Contact> ContactsToDisplay
        {
            get => _contactsToDisplay;
            private set => this.RaiseAndSetIfChanged(ref _contactsToDisplay, value);
        }

        public Contact ActiveContact
        {
            get => _activeContact;
            private set => this.RaiseAndSetIfChanged(ref _activeContact, value);
        }

        public bool IsPopUpVisible
        {
            get => _isPopUpVisible;
            private set
            {
                this.RaiseAndSetIfChanged(ref _isPopUpVisible, value);
                this.RaisePropertyChanged(nameof(IsLookupOpen));
            }
        }

        /// <summary>The contact form is open.</summary>
        public bool IsLookupOpen => IsPopUpVisible;

        public string Name
        {
            get => _name;
            set
            {
                this.RaiseAndSetIfChanged(ref _name, value);
                this.RaisePropertyChanged(nameof(CanSave));
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => this.RaiseAndSetIfChanged(ref _phoneNumber, value);
        }

        /// <summary>A note kept with the form while it is open.</summary>
        public string Note
        {
            get => _note;
            set => this.RaiseAndSetIfChanged(ref _note, value);
        }

        public bool ErrorPhoneNumber
        {
            get => _errorPhoneNumber;
            set
            {
                this.RaiseAndSetIfChanged(ref _errorPhoneNumber, value);
                this.RaisePropertyChanged(nameof(CanSave));
            }
        }

        public ObservableCollection<MailLine> Mails { get; } = new();

        public IReadOnlyList<DriveChoice> CountryCodes { get; }

        /// <summary>The drive the address being added is used on.</summary>
        public DriveChoice SelectedCountryCode
        {
            get => _selectedCountryCode;
            set => this.RaiseAndSetIfChanged(ref _selectedCountryCode, value);
        }

        public bool IsAddingMail
        {
            get => _isAddingMail;
            set
            {
                this.RaiseAndSetIfChanged(ref _isAddingMail, value);
                this.RaisePropertyChanged(nameof(CanAddMail));
            }
        }

        public bool CanAddMail => !IsAddingMail;

        public string MailToAdd
        {
            get => _mailToAdd;
            set => this.RaiseAndSetIfChanged(ref _mailToAdd, value);
        }

        public bool CanSave => !string.IsNullOrWhiteSpace(Name) && !ErrorPhoneNumber;

        public ReactiveCommand<Unit, Unit> CloseCommand { get; }
        public ReactiveCommand<Unit, Unit> AddMailCommand { get; }
        public ReactiveCommand<Unit, Unit> LookupCommand { get; }
        public ReactiveCommand<MailLine, Unit> RemoveMailCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; }

        /// <summary>
        /// Reads the contacts again from the contact store.
        /// </summary>
        public async Task ReturnContactList()
        {
            ContactsToDisplay = new ObservableCollection<Contact>(await _contactManager.GetAllContacts(true));
        }

        /// <summary>
        /// Opens the form on a contact, or on a new one when none is given.
        /// </summary>
        public void OpenContactForm(Contact contact)
        {
            // The form works on copies of the fields, so closing without saving leaves the contact
            // as it was. A new contact gets a fresh Id and an empty list of drive e-mails.
            ActiveContact = contact ?? new Contact { Id = Guid.NewGuid(), driveMails = new List<DriveMail>() };
            Name = ActiveContact.Name;
            PhoneNumber = ActiveContact.PhoneNumber;
            Note = null;
            ErrorPhoneNumber = false;
            Mails.Clear();
            // The own e-mail goes in with no drive, which is how Save tells it from the drive
            // addresses.
            if (!string.IsNullOrEmpty(ActiveContact.Email))
                Mails.Add(new MailLine(ActiveContact.Email, null, null));
            foreach (var driveMail in ActiveContact.driveMails ?? new List<DriveMail>())
                Mails.Add(new MailLine(driveMail.mail, driveMail.drive, CountryCodes.FirstOrDefault(c => c.Name == driveMail.drive)?.Flag));
            IsAddingMail = false;
            MailToAdd = null;
            IsPopUpVisible = true;
        }

        public async Task DeleteContact(Contact contact)
        {
            await _contactManager.DeleteContact(contact);
            // The list is read again from the store rather than edited in place.
            await ReturnContactList();
        }

        public void CloseContactForm()
        {
            IsPopUpVisible = false;
            IsAddingMail = false;
        }

        /// <summary>
        /// Adds the typed address, tied to the chosen drive; an empty or malformed address is
        /// refused.
        /// </summary>
        public bool CommitLineToAdd()
        {
            string mail = MailToAdd?.Trim();
            // Trimmed before checking; an address already in the list is not refused.
            if (string.IsNullOrEmpty(mail) || !System.Net.Mail.MailAddress.TryCreate(mail, out _))
                return false;
            // With no drive chosen the line has no drive, and Save then takes it for the contact's
            // own e-mail.
            Mails.Add(new MailLine(mail, SelectedCountryCode?.Name, SelectedCountryCode?.Flag));
            MailToAdd = null;
            IsAddingMail = false;
            return true;
        }

        private async Task Save()
        {
            // CanSave keeps Name from being null or blank here; the phone number is stored as
            // typed.
            ActiveContact.Name = Name.Trim();
            ActiveContact.PhoneNumber = PhoneNumber;
            // The first address without a drive is the contact's own; the others name their drive.
            ActiveContact.Email = Mails.FirstOrDefault(m => m.Drive == null)?.Address ?? ActiveContact.Email;
            // Addresses without a drive after the first are dropped, and with none the contact
            // keeps its former own e-mail, so removing it in the form does not clear it.
            ActiveContact.driveMails = Mails.Where(m => m.Drive != null)
                .Select(m => new DriveMail { mail = m.Address, drive = m.Drive }).ToList();
            await _contactManager.AddOrUpdateContact(ActiveContact);
            // Closed and reloaded only after the store took the contact; a failure there leaves
            // the form open.
            CloseContactForm();
            await ReturnContactList();
        }

        /// <summary>A drive an address can be tied to, with its icon.</summary>
        public sealed record DriveChoice(string Name, IImage Flag);

        /// <summary>One address of the contact, with the drive it is used on.</summary>
        public sealed class MailLine
        {
            public MailLine(string address, string drive, IImage icon)
            {
                Address = address;
                Drive = drive;
                Icon = icon;
            }

            public string Address { get; set; }
            public string Drive { get; }
            public IImage Icon { get; }
        }
    }
}
