/*
 * Models used around sharing and settings. ContactFilePermission extends a file permission entity
 * with view flags and raises change notifications for CanOpen. FileSelected carries a drive file
 * with flags describing it, and FileRecipients pairs public keys with guest e-mails. Settings
 * holds user preferences. InactivityTimeout builds the list of allowed inactivity timeouts from
 * its step and maximum.
 */
using BRADENOR.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BRADENOR.ViewModels;

namespace BRADENOR.Models
{
    public class ContactFilePermission : BrireBex.Core.Entity.FilePermissionEntity, INotifyPropertyChanged
    {

        private bool _canOpen = true;       // <-- Contrôle l'affichage de l'icône
        private string _displayName;
        private bool _isModified;


        public bool CanOpen
        {
            get => _canOpen;
            // Notifies only on a real change, and also announces ShowWarningIcon because that
            // value is computed from CanOpen. IsGuestInvite, DisplayName and IsModified raise no
            // notification, so a bound view sees their changes only when it reads them again.
            set
            {
                if (_canOpen != value)
                {
                    _canOpen = value;
                    OnPropertyChanged(nameof(CanOpen));
                    OnPropertyChanged(nameof(ShowWarningIcon)); // <-- Notifier aussi cette propriété
                }
            }
        }
        public bool IsGuestInvite { get; set; }

        /// <summary>
        /// True only when both flags are false. A guest invite therefore never shows the icon,
        /// whatever CanOpen holds.
        /// </summary>
        public bool ShowWarningIcon => !CanOpen && !IsGuestInvite;

        public string DisplayName
        {
            get
            {
                return _displayName;
            }

            set
            {
                _displayName = value;
            }
        }

        public bool IsModified
        {
            get
            {
                return _isModified;
            }

            set
            {
                _isModified = value;
            }
        }
        public override string ToString()
        {
            return $"{Email} - {DisplayName}";
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes notifying harmless when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Share recipients of a file: the public keys and the guest e-mails.
    /// </summary>
    public record FileRecipients(
        PublicKey[] PublicKeys,
        string[] GuestEmails);

    /// <summary>
    /// Plain holder for a chosen file and its flags. Nothing here derives the flags from the file,
    /// so whoever sets file must also set them consistently, e.g. isFileCryptedAndNotFolder
    /// alongside isFileCrypted and isFolder.
    /// </summary>
    public class FileSelected
    {

        private BrireBex.Core.Entity.DriveFileEntity _file;
        private bool _isFileCrypted;
        private bool _isFileCryptedAndNotFolder;
        private bool _isFolder;
        private bool _isSharedFile;
        private bool _isInProtectedSpace;

        public BrireBex.Core.Entity.DriveFileEntity file
        {
            get => _file;
            set => _file = value;
        }
        public bool isFileCrypted
        {
            get => _isFileCrypted;
            set => _isFileCrypted = value;
        }
        public bool isFileCryptedAndNotFolder
        {
            get => _isFileCryptedAndNotFolder;
            set => _isFileCryptedAndNotFolder = value;
        }
        public bool isFolder
        {
            get => _isFolder;
            set => _isFolder = value;
        }
        public bool isSharedFile
        {
            get => _isSharedFile;
            set => _isSharedFile = value;
        }
        public bool isInProtectedSpace
        {
            get => _isInProtectedSpace;
            set => _isInProtectedSpace = value;
        }
    }

    /// <summary>
    /// Apart from the timeout, every preference starts at its type default: null strings, false
    /// confirmations and drive index 0.
    /// </summary>
    public class Settings
    {

        private string _downloadPath;
        private string _localization;
        private bool _confirmPopup;
        private bool _confirmPopupDeleteFolder;
        private int _lastDriveSelected;

        public string DownloadPath
        {
            get => _downloadPath;
            set => _downloadPath = value;
        }
        public string Localization
        {
            get => _localization;
            set => _localization = value;
        }
        public bool ConfirmPopup
        {
            get => _confirmPopup;
            set => _confirmPopup = value;
        }
        public bool ConfirmPopupDeleteFolder
        {
            get => _confirmPopupDeleteFolder;
            set => _confirmPopupDeleteFolder = value;
        }
        public int LastDriveSelected
        {
            get => _lastDriveSelected;
            set => _lastDriveSelected = value;
        }
        // In-app inactivity timeout in minutes; default 15.
        public int InactivityTimeoutMinutes { get; set; } = 15;
    }

    public static class InactivityTimeout
    {
        // Chooser pas: 15-minute increments, capped at 2 hours.
        public const int StepMinutes = 15;
        public const int MaxMinutes = 120;
        /// <summary>
        /// Settings.InactivityTimeoutMinutes uses its own literal 15 rather than this constant, so
        /// changing one does not change the other.
        /// </summary>
        public const int DefaultMinutes = 15;

        // Allowed log-out timeouts in minutes: 15, 30, 45, 60, 75, 90, 105, 120.
        // 0 ("never log out") is intentionally NOT offered.
        public static System.Collections.Generic.IReadOnlyList<int> Choices()
        {
            // A new list is built on each call. The loop starts at StepMinutes, so 0 cannot
            // appear. With a maximum that is not a multiple of the step, say 100, the last entry
            // would be 90. StepMinutes must stay positive or the loop would never end.
            var list = new System.Collections.Generic.List<int>();
            for (int m = StepMinutes; m <= MaxMinutes; m += StepMinutes)
            {
                list.Add(m);
            }
            return list;
        }
    }
}
