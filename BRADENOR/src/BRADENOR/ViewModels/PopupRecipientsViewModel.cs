/*
 * Drives a popup for viewing and changing who a drive file is shared with. launch downloads the
 * file once into FileContent, reads the recipient keys and guest e-mails stored in it, and loads
 * all contacts. It then splits the drive's permissions into contact entries
 * (SelectedFilePermissionList) and out-of-drive guests (SelectedFileOutDrivePermissions), keeping
 * deep copies of both as baselines. Contacts picked elsewhere arrive as ContactPermissionHolder
 * messages on the bus, and the search text can add one guest-invite entry to the addable list.
 * Share first pushes permission differences against the baselines to the drive, then re-encrypts
 * the file for the allowed contacts' keys, so launch must run before Share.
 */
using Avalonia.Media;
using Avalonia.Threading;
using App.Providers;
using Core;
using BRADENOR.Converters;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using App.Drives;
using App.Configuration;
using BrireBex.Core.Entity;
using DynamicData;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BRADENOR.ViewModels
{
    public class PopupRecipientsViewModel : ViewModelBase, IPopupRecipientsViewModel
    {
        /// <summary>
        /// Built in the constructor from the same UserConnection; it filters drive permissions
        /// against recipients, finds addable contacts and picks the keys to share with.
        /// </summary>
        public ContactFilePermissionManager contactFilePermissionManager { get; set; }

        private DriveFileEntity _fileSelected;
        private readonly UserConnection _userConnection;
        private readonly IContactManager _contactManager;
        private readonly FileManager _fileManager;
        private readonly IMessageBus _eventAggregatorService;
        private readonly ILogger<PopupRecipientsViewModel> _logger;
        private readonly ResourceManager _resourceManager;
        /// <summary>
        /// Raw bytes of the selected file, filled by GetFileContent during launch and read again by
        /// DisplayContactsToAdd, so the file is downloaded once per launch.
        /// </summary>
        private byte[] FileContent;
        private ObservableCollection<Contact> _recipientsToDisplay;
        /// <summary>
        /// Baseline of the drive-contact entries, taken at the end of launch; CheckModifications
        /// and UpdateFileContactsPermissions compare the live list against it.
        /// </summary>
        private List<ContactFilePermission> _initialSelectedFilePermissionList;
        private List<ContactFilePermission> _initialSelectedFileOutDrivePermissions;
        private ObservableCollection<ContactFilePermission> _selectedFilePermissionList;
        private PublicKey[] _keysInSelectedFile;
        private List<Contact> _allContactsInFile;
        /// <summary>
        /// Search text must match this pattern before a guest-invite entry is offered.
        /// </summary>
        private static readonly Regex EmailRegex = PathValidator.namePattern;
        /// <summary>
        /// Contacts not yet selected, refilled by RefreshAddableContactFilePermissions;
        /// populateTempAddableContacts subtracts the current selection from it.
        /// </summary>
        private List<ContactFilePermission> _contactsToAdd;
        /// <summary>
        /// The list offered for adding; UpdateGuestInviteOption may append one guest-invite entry
        /// built from the search text.
        /// </summary>
        private ObservableCollection<ContactFilePermission> _tempAddableContactsFilePermissions;
        private string _shareSearchText;
        private ObservableCollection<ContactFilePermission> _selectedFileOutDrivePermissions;
        private bool _isPopupRecipientsVisible;
        private string _driveName;
        private IImage _icon;
        private ObservableCollection<Contact> _contactToDisplay;
        private bool _isModificationsPending;
        private string _shareFilename;

        public PopupRecipientsViewModel(UserConnection userConnection, IContactManager contactManager, DriveFileEntity fileSelected, FileManager fileManager, IMessageBus eventAggregatorService, ILogger<PopupRecipientsViewModel> logger, ResourceManager resourceManager)
        {
            // Collections start empty because ClearSelectedFilePermissions and the AddRange calls
            // in launch use them without null checks.
            TempAddableContactsFilePermissions = [];
            InitialSelectedFilePermissionList = [];
            InitialSelectedFileOutDrivePermissions = [];
            SelectedFilePermissionList = [];
            SelectedFileOutDrivePermissions = [];
            _contactsToAdd = [];
            _recipientsToDisplay = [];
            AllContactsInFile = [];

            contactFilePermissionManager = new ContactFilePermissionManager(userConnection);

            _userConnection = userConnection;
            _contactManager = contactManager;
            _fileManager = fileManager;
            _fileSelected = fileSelected;
            _eventAggregatorService = eventAggregatorService;
            _logger = logger;
            _logger.LogDebug("Viewmodel Created");
            _resourceManager = resourceManager;
            // With a null connection the drive name stays null, and GetIcon returns null as well.
            if (_userConnection != null)
            {
                _driveName = _userConnection.DriveClient.DriveTypeName;
            }
            // Each contact selection published on the bus is routed by AddContactFilePermission
            // into the drive list or the guest list.
            _eventAggregatorService.GetEvent<ContactPermissionHolder>(AddContactFilePermission, null);

            // WhenAnyValue also emits the current value on subscribe, so the guest-invite entry is
            // rebuilt once at construction and on every later text change.
            this.WhenAnyValue(x => x.ShareSearchText)
                .Subscribe(UpdateGuestInviteOption);
        }

        public string DriveName
        {
            get { return _driveName; }
            set { this.RaiseAndSetIfChanged(ref _driveName, value); }
        }

        public List<Contact> AllContactsInFile
        {
            get { return _allContactsInFile; }
            set { this.RaiseAndSetIfChanged(ref _allContactsInFile, value); }
        }

        public PublicKey[] KeysInSelectedFile
        {
            get => _keysInSelectedFile;

            set { this.RaiseAndSetIfChanged(ref _keysInSelectedFile, value); }
        }

        public DriveFileEntity FileSelected
        {
            get
            {
                return _fileSelected;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _fileSelected, value);
            }
        }

        public ObservableCollection<Contact> RecipientsToDisplay
        {
            get
            {
                return _recipientsToDisplay;
            }
            set { this.RaiseAndSetIfChanged(ref _recipientsToDisplay, value); }
        }

        public bool IsPopupRecipientsVisible
        {
            get
            {
                return _isPopupRecipientsVisible;
            }
            set { this.RaiseAndSetIfChanged(ref _isPopupRecipientsVisible, value); }
        }

        public IImage Icon
        {
            get
            {
                // Each read recomputes the icon and overwrites the field, so a value given to the
                // setter is replaced on the next read.
                _icon = GetIcon();
                return _icon;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _icon, value);
            }
        }

        public string ShareFilename
        {
            get { return _shareFilename; }
            set { this.RaiseAndSetIfChanged(ref _shareFilename, value); }
        }

        public ObservableCollection<ContactFilePermission> TempAddableContactsFilePermissions
        {
            get
            {
                return _tempAddableContactsFilePermissions;
            }
            set { this.RaiseAndSetIfChanged(ref _tempAddableContactsFilePermissions, value); }

        }

        public string ShareSearchText
        {
            get { return _shareSearchText; }
            set { this.RaiseAndSetIfChanged(ref _shareSearchText, value); }
        }

        public List<ContactFilePermission> InitialSelectedFilePermissionList
        {
            get
            {
                return _initialSelectedFilePermissionList;
            }
            set
            {
                // No change notification is raised; the list serves only as a comparison baseline.
                _initialSelectedFilePermissionList = value;
            }
        }

        public List<ContactFilePermission> InitialSelectedFileOutDrivePermissions
        {
            get
            {
                return _initialSelectedFileOutDrivePermissions;
            }
            set
            {
                _initialSelectedFileOutDrivePermissions = value;
            }
        }

        public ObservableCollection<ContactFilePermission> SelectedFilePermissionList
        {
            get => _selectedFilePermissionList;
            set { this.RaiseAndSetIfChanged(ref _selectedFilePermissionList, value); }
        }

        public ObservableCollection<ContactFilePermission> SelectedFileOutDrivePermissions
        {
            get => _selectedFileOutDrivePermissions;
            set { this.RaiseAndSetIfChanged(ref _selectedFileOutDrivePermissions, value); }
        }

        public bool IsModificationsPending
        {
            get
            {
                return _isModificationsPending;
            }
            set { this.RaiseAndSetIfChanged(ref _isModificationsPending, value); }
        }

        public ObservableCollection<Contact> ContactsToDisplay
        {
            get { return _contactToDisplay; }
            set { this.RaiseAndSetIfChanged(ref _contactToDisplay, value); }
        }

        /// <summary>
        /// Launches the recipient selection form by fetching contacts and preparing the initial UI state.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        public async Task launch(object sender)
        {
            // Any failure below, whether download, recipient parsing or permission lookup, is
            // reported as the wrong-key notice and leaves the popup hidden.
            try
            {
                // Earlier selections are cleared so that reopening the popup does not duplicate
                // entries.
                ClearSelectedFilePermissions();
                SetFileName();
                var stream = await GetFileContent();

                var fileRecipients = await _fileManager.LoadRecipientsAsync(stream, FileSelected);
                KeysInSelectedFile = fileRecipients.PublicKeys;

                // Must run before the filter below, since it fills ContactsToDisplay.
                await DisplayContactsToAdd(sender);

                var filteredPermissions = await contactFilePermissionManager.FilterPermissionsWithRecipients(ContactsToDisplay.ToList(), FileSelected);
                var filteredPermissionsOutDrive = new List<ContactFilePermission>();

                var guestEmailsInFile = fileRecipients.GuestEmails.ToHashSet(StringComparer.OrdinalIgnoreCase);
                // Entries with a display name stay in filteredPermissions and get CanOpen from the
                // file keys; the others are copied into the out-drive list without being removed
                // yet.
                await PartitionFilePermissionsAsync(filteredPermissions, filteredPermissionsOutDrive, guestEmailsInFile);

                AddMissingGuestRecipients(filteredPermissions, filteredPermissionsOutDrive, guestEmailsInFile);
                // Runs after AddMissingGuestRecipients, which needs the copied guest entries still
                // present in filteredPermissions.
                RemoveOutDrivePermissionsFromDriveList(filteredPermissions, filteredPermissionsOutDrive);

                // Setting the text triggers UpdateGuestInviteOption, which drops any leftover
                // guest entry.
                ShareSearchText = string.Empty;
                // Computed from filteredPermissions before it enters the selection, so already
                // selected contacts are not offered again.
                RefreshAddableContactFilePermissions(filteredPermissions);
                SelectedFilePermissionList.AddRange(filteredPermissions);
                // The baselines are new objects, so role or CanOpen edits on the live entries do
                // not leak into them; CheckModifications depends on this.
                InitialSelectedFilePermissionList = DeepCopy(SelectedFilePermissionList.ToList());

                SelectedFileOutDrivePermissions.AddRange(filteredPermissionsOutDrive);
                InitialSelectedFileOutDrivePermissions = DeepCopy(SelectedFileOutDrivePermissions.ToList());

                IsPopupRecipientsVisible = true;
            }
            catch (Exception)
            {
                _eventAggregatorService.GetEvent<LocalizedNotice>(new LocalizedNotice("ErrorDecryptingWrongKey"));
                IsPopupRecipientsVisible = false;
            }
        }

        /// <summary>
        /// Closes the recipient selection form and resets the modification state.
        /// </summary>
        public void CloseRecipientsForm()
        {
            IsModificationsPending = false;
            IsPopupRecipientsVisible = false;
            // Closing also publishes a CloseDropDownMessage carrying false.
            _eventAggregatorService.GetEvent<CloseDropDownMessage>(new CloseDropDownMessage(false));
        }


        /// <summary>
        /// Populates the temporary list of contacts that can be added as recipients.
        /// </summary>
        public void populateTempAddableContacts()
        {
            // Entries already in SelectedFilePermissionList are dropped, using
            // ContactFilePermission's own equality.
            TempAddableContactsFilePermissions = new ObservableCollection<ContactFilePermission>(_contactsToAdd.Except(SelectedFilePermissionList));
            // Reapplied because the freshly built collection has no guest-invite entry.
            UpdateGuestInviteOption(ShareSearchText);

        }

        private void UpdateGuestInviteOption(string? text)
        {
            if (_tempAddableContactsFilePermissions == null) return;

            // The first existing guest-invite entry is removed before deciding whether a new one
            // is needed, so an old search never leaves a stale entry behind.
            var existingGuest = _tempAddableContactsFilePermissions.FirstOrDefault(ContactFilePermissionManager.IsGuestInvite);
            if (existingGuest != null)
            {
                _tempAddableContactsFilePermissions.Remove(existingGuest);
            }

            // Empty or non-matching text leaves the list without a guest entry.
            if (string.IsNullOrWhiteSpace(text) || !EmailRegex.IsMatch(text)) return;
            // These e-mail checks are case-sensitive, unlike the guest set in launch.
            if (SelectedFilePermissionList.Any(p => p.Email == text)) return;
            if (_contactsToAdd != null && _contactsToAdd.Any(p => p.Email == text)) return;

            // CanOpen is false because the guest is not yet among the file's recipients.
            _tempAddableContactsFilePermissions.Add(new ContactFilePermission
            {
                Email = text,
                DisplayName = text,
                IsGuestInvite = true,
                CanOpen = false,
                Roles = "read"
            });
        }


        /// <summary>
        /// Share the selected file with the chosen recipients and update permissions.
        /// </summary>
        public async Task Share()
        {
            // Guest e-mails come only from the out-drive list.
            var nonLormetoGuestEmails = ContactFilePermissionManager.GetGuestEmails(SelectedFileOutDrivePermissions);
            // If the connection refuses these guests, nothing is changed and the popup stays open.
            if (!_userConnection.EnsureCanShareWithNonLormetoGuests(nonLormetoGuestEmails))
            {
                return;
            }

            // Drive permissions are applied before the file is re-encrypted. A failed
            // re-encryption therefore leaves the drive permissions already changed, and a failed
            // permission change stops the share with the popup open.
            if (!await UpdateFileContactsPermissions(SelectedFilePermissionList, InitialSelectedFilePermissionList) ||
                !await UpdateFileContactsPermissions(SelectedFileOutDrivePermissions, InitialSelectedFileOutDrivePermissions))
            {
                return;
            }

            // Runs after UpdateFileContactsPermissions has taken entries marked for removal out of
            // SelectedFilePermissionList, so those entries play no part in the key choice.
            var keysToShare = contactFilePermissionManager.FilterContactsListBasedOnPermission(SelectedFilePermissionList.ToList(), ContactsToDisplay.ToList());

            // The popup stays open when ShareFile returns false or a crypto error is caught.
            if (await UpdateFileWithPermissions(_fileSelected, keysToShare, nonLormetoGuestEmails))
            {
                CloseRecipientsForm();
            }
        }

        /// <summary>
        /// Checks if there are any pending modifications in the selected permissions.
        /// </summary>
        public void CheckModifications()
        {
            // If the number of recipients has changed, a modification is pending.
            if (SelectedFilePermissionList.Count != InitialSelectedFilePermissionList.Count || SelectedFileOutDrivePermissions.Count != InitialSelectedFileOutDrivePermissions.Count)
            {
                IsModificationsPending = true;
                return;
            }

            // As soon as the permissions of an existing recipient change, a modification is pending.
            IsModificationsPending = SelectedFilePermissionList.Any(item => isPermissionModified(item, InitialSelectedFilePermissionList))
                                     || SelectedFileOutDrivePermissions.Any(item => isPermissionModified(item, InitialSelectedFileOutDrivePermissions));
        }

        /// <summary>
        /// Retrieves contacts from the manager and identifies available recipients for the selected file.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        private async Task DisplayContactsToAdd(object sender)
        {
            // For files with an accepted extension, the recipient names stored in the content are
            // also matched to contacts; other files only load the contact list.
            if (DriveFileExtensions.HasAcceptedExtension(FileSelected))
            {
                // Shared file is empty by default, load contacts then set it with existing contact (file already shared)
                RecipientsToDisplay = [];
                var contactsncs = await _contactManager.GetAllContacts(false);
                ContactsToDisplay = new ObservableCollection<Contact>(contactsncs);

                // A fresh stream over the same bytes starts at position zero, independent of the
                // stream already passed to LoadRecipientsAsync.
                var stream = ConvertByteArrayToStream(FileContent);
                foreach (var publickeyString in _fileManager.ReadRecipientNames(stream))
                {
                    // Each name is compared with the contacts' PublicKey strings; names with no
                    // matching contact are skipped.
                    var contact = ContactsToDisplay.FirstOrDefault(c => c.PublicKey == publickeyString);
                    if (contact != null)
                    {
                        RecipientsToDisplay.Add(contact);
                    }
                }

                // Replaced with a new sorted collection so the property raises a change.
                RecipientsToDisplay = new ObservableCollection<Contact>(RecipientsToDisplay.OrderBy(x => x.Name));
            }
            else
            {
                var contactsncs = await _contactManager.GetAllContacts(false);
                ContactsToDisplay = new ObservableCollection<Contact>(contactsncs);
            }
        }

        /// <summary>
        /// Updates the cached list of contacts that can still be added to the selection. (Contact minus SelectedFilePermission)
        /// </summary>
        /// <param name="list">The list to compare against.</param>
        private void RefreshAddableContactFilePermissions(List<ContactFilePermission> list)
        {
            var addableContacts = contactFilePermissionManager.GetAddableContacts(ContactsToDisplay.ToList(), list);
            // Cleared and refilled in place, so references held by other code stay valid.
            _contactsToAdd.Clear();
            _contactsToAdd.AddRange(addableContacts);
        }

        private void AddMissingGuestRecipients(List<ContactFilePermission> filteredPermissions, List<ContactFilePermission> filteredPermissionsOutDrive, HashSet<string> guestEmailsInFile)
        {
            foreach (var guestEmail in guestEmailsInFile)
            {
                var hasGuestPermission = filteredPermissions.Any(permission =>
                    permission.Email is not null && permission.Email.Equals(guestEmail, StringComparison.OrdinalIgnoreCase));
                if (!hasGuestPermission)
                {
                    filteredPermissionsOutDrive.Add(new ContactFilePermission
                    {
                        Email = guestEmail,
                        DisplayName = guestEmail,
                        IsGuestInvite = true,
                        CanOpen = true,
                        Roles = "read"
                    });
                }
            }
        }

        /// <summary>
        /// Builds new objects holding the six listed fields, so the baselines share no instances
        /// with the live lists.
        /// </summary>
        private static List<ContactFilePermission> DeepCopy(List<ContactFilePermission> permissions) =>
            permissions.Select(p => new ContactFilePermission
            {
                Id = p.Id,
                Email = p.Email,
                DisplayName = p.DisplayName,
                Roles = p.Roles,
                CanOpen = p.CanOpen,
                IsGuestInvite = p.IsGuestInvite
            }).ToList();

        private async Task<Stream> GetFileContent()
        {
            // The whole file is buffered in memory.
            FileContent = ConvertStreamToByteArray(await _userConnection.DriveClient.GetFileContentAsync(FileSelected));
            return ConvertByteArrayToStream(FileContent);
        }

        /// <summary>
        /// Formats and truncates the selected file name for the UI title.
        /// </summary>
        private void SetFileName()
        {
            string filename = FileSelected.Name;
            // For example, a 40-character name becomes its first 15 characters, " ... ", and its
            // last 15, giving 35 characters; names of 30 or fewer are shown whole.
            if (filename.Length > 30)
            {
                string firstFifteen = filename[..Math.Min(filename.Length, 15)];
                string lastFifteen = filename[^15..];
                filename = firstFifteen + " ... " + lastFifteen;
            }
            ShareFilename = _resourceManager.GetString("Share") + " \"" + filename + "\"";
        }

        private IImage GetIcon()
        {
            DriveTypeConverter driveTypeConverter = new();
            if (_userConnection == null)
            {
                return null;
            }
            // The icon is chosen from the provider of the connection's access token.
            return driveTypeConverter.GetDriveIcon(_userConnection.AccessToken.Provider);
        }

        /// <summary>
        /// Updates file permissions on the storage provider (Google, Nextcloud, etc.) based on changes in the recipient list.
        /// </summary>
        /// <param name="newPermissions">The current recipient list.</param>
        /// <param name="oldPermissions">The initial recipient list.</param>
        /// <returns>False when a drive call failed.</returns>
        private async Task<bool> UpdateFileContactsPermissions(ObservableCollection<ContactFilePermission> newPermissions, List<ContactFilePermission> oldPermissions)
        {
            List<ContactFilePermission> contactsToRemove = new();
            try
            {
                // Iterates over a copy because entries are removed from newPermissions inside the
                // loop.
                foreach (var contactFilePermission in newPermissions.ToList())
                {
                    // Entries whose role equals the localized remove role are collected for
                    // revocation rather than sent as updates.
                    if (contactFilePermission.Roles == LocalizedStrings.GetRemoveFileRole())
                    {
                        contactsToRemove.Add(contactFilePermission);
                        newPermissions.Remove(contactFilePermission);
                        continue;
                    }

                    // Once the counts differ, removals counted in, for example after an add, every
                    // remaining entry is sent to the drive again. An entry with an Id is updated,
                    // and an entry without one is shared by e-mail.
                    if (isPermissionModified(contactFilePermission, oldPermissions) || newPermissions.Count + contactsToRemove.Count != oldPermissions.Count)
                    {
                        if (contactFilePermission.Id != null)
                        {
                            // Any Roles string containing "write" grants write access; anything
                            // else grants read.
                            await _userConnection.DriveClient.UpdateFilePermissionAsync(_fileSelected, contactFilePermission.Id, contactFilePermission.Roles.Contains("write"));
                        }
                        else
                        {
                            await _userConnection.DriveClient.ShareFileAsync(_fileSelected, contactFilePermission.Email, contactFilePermission.Roles.Contains("write"));
                        }
                    }
                }
                // Revocation runs after all updates. An exception at any point is logged and
                // reported, and the rest of the loop is skipped.
                await RevokeFileAccess(contactsToRemove);
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError("Error while updating file permission : " + e.ToString());
                _eventAggregatorService.GetEvent<LocalizedNotice>(new LocalizedNotice("ErrorMessage"));
                return false;
            }
        }

        private async Task RevokeFileAccess(List<ContactFilePermission> contactsToRemove)
        {
            // Revoke File Access
            foreach (var removableContactFilePermission in contactsToRemove)
            {
                // A removal is skipped while an entry with the same e-mail is still in
                // SelectedFilePermissionList, including when the method is called for the
                // out-drive list.
                if (SelectedFilePermissionList.Any(a => a.Email == removableContactFilePermission.Email))
                {
                    continue;
                }
                await _userConnection.DriveClient.RevokeFileAccessAsync(_fileSelected, removableContactFilePermission.Id);
            }
        }

        private void ClearSelectedFilePermissions()
        {
            // Backing fields are cleared directly, so no property change is raised; the out-drive
            // baseline is replaced later in launch instead.
            _selectedFilePermissionList.Clear();
            _selectedFileOutDrivePermissions.Clear();
            _initialSelectedFilePermissionList.Clear();
        }

        private async Task PartitionFilePermissionsAsync(List<ContactFilePermission> filteredPermissions, List<ContactFilePermission> outDrivePermissions, HashSet<string> guestEmailsInFile)
        {
            foreach (var permission in filteredPermissions)
            {
                // A display name marks the entry as a known contact rather than an outside guest.
                if (permission.DisplayName != null)
                {
                    var contact = await _contactManager.getContactPublickKey(permission);
                    if (contact != null)
                    {
                        AllContactsInFile.Add(contact);
                    }
                    // CanOpen is true only when the contact's public key equals one of the keys
                    // read from the file; a contact without a key gets false.
                    permission.CanOpen = contact?.PublicKey != null && KeysInSelectedFile.Any(k => k.GetKey() == contact.PublicKey);
                    continue;
                }

                // Entries without a display name are treated as outside the drive; those whose
                // e-mail is listed as a guest in the file become guest invites that can open it.
                if (guestEmailsInFile.Contains(permission.Email!)) permission.IsGuestInvite = permission.CanOpen = true;
                outDrivePermissions.Add(permission);
            }
        }

        private static void RemoveOutDrivePermissionsFromDriveList(List<ContactFilePermission> filteredPermissions, List<ContactFilePermission> filteredPermissionsOutDrive)
        {
            // Matches by ContactFilePermission equality; the instances here are the same ones
            // PartitionFilePermissionsAsync added, so they are found.
            filteredPermissions.RemoveAll(permission => filteredPermissionsOutDrive.Contains(permission));
        }


        /// <summary>
        /// Commit permissions changes on the encrypted file content and saves it to the storage provider.
        /// </summary>
        /// <param name="file">The file to update.</param>
        /// <param name="publickeys">The list of authorized public keys.</param>
        private async Task<bool> UpdateFileWithPermissions(DriveFileEntity file, List<PublicKey> publickeys, string[] nonLormetoGuestEmails)
        {
            try
            {
                // Only CryptoException is caught here; any other exception propagates out of
                // Share.
                return await _userConnection.ShareFile(file, publickeys, nonLormetoGuestEmails);
            }
            catch (Crypto.CryptoException ke)
            {
                _logger.LogError("Error while Crypt on Sharing : " + ke);
                _eventAggregatorService.GetEvent<LocalizedNotice>(new LocalizedNotice("ErrorShareEncrypting"));
                return false;
            }
        }

        private void AddContactFilePermission(ContactPermissionHolder newContactFileSelectedEvent)
        {
            ContactFilePermission cfp = newContactFileSelectedEvent.Permission;
            // Guest invites go to the out-drive list, and every other entry goes to the
            // drive-contact list.
            if (ContactFilePermissionManager.IsGuestInvite(cfp))
            {
                SelectedFileOutDrivePermissions.Add(cfp);
            }
            else
            {
                SelectedFilePermissionList.Add(cfp);
            }

            // Runs right away so that IsModificationsPending reflects the new entry.
            CheckModifications();

            // Posted to the UI thread; clearing the search text triggers UpdateGuestInviteOption
            // again on the rebuilt list.
            Dispatcher.UIThread.InvokeAsync(() =>
            {
                populateTempAddableContacts();
                ShareSearchText = "";
            });
        }

        private byte[] ConvertStreamToByteArray(Stream stream)
        {
            using (MemoryStream ms = new())
            {
                // Copies from the stream's current position to its end; the source stream is not
                // disposed here.
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private Stream ConvertByteArrayToStream(byte[] byteArray)
        {
            return new MemoryStream(byteArray);
        }

        private bool isPermissionModified(ContactFilePermission permission, List<ContactFilePermission> oldPermissions)
        {
            // True only when a baseline entry with the same Id exists and either its Roles is not
            // contained in the current Roles or CanOpen differs; an entry with no baseline match
            // returns false.
            return oldPermissions.Any(item => item.Id == permission.Id && (!permission.Roles.Contains(item.Roles) || item.CanOpen != permission.CanOpen));
        }
    }
}
