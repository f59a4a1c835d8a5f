/*
 * Drives the account page: the list of connected drive accounts, the profile fields with their
 * edit mode, the certificate and post-quantum key status, and account import and export.
 * Message-bus events reload the list, log out one connection or all Google Drive ones, refresh the
 * certificate state and track offline mode. Several buttons only publish request messages.
 * LoadUsers rebuilds the connection list and the profile snapshot that CancelEditPorfil restores.
 * LogoutUser logs a connection out, saves its token and removes its entries from the list.
 */
using System.Reactive.Linq;
using ReactiveUI;
using Avalonia.ReactiveUI;
using App.Providers;
using BRADENOR.Converters;
using BRADENOR.Models;
using Microsoft.Extensions.Logging;
using App.Drives;
using Avalonia.Platform;
using System;
using Avalonia.Media.Imaging;
using System.Collections.ObjectModel;
using DynamicData.Alias;
using Avalonia.Controls;
using System.IO;
using BRADENOR.ViewModels.Interfaces;
using System.Resources;
using Avalonia.Styling;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia;
using Tpm.Client;
using App.Alerts;
using App.Configuration;
using Core;
using DynamicData;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace BRADENOR.ViewModels;

public class UserArrayViewModel : ViewModelBase, IUserArrayViewModel
{
    private ILogger<UserArrayViewModel> _log;
    private IUserDataService _userModelManager;
    private IMessageBus _eventAggregatorService;
    private IFilterDialogManager _filterDialogManager;
    private Window _window;
    private IAccountManager _accountManager;

    private bool _isOffline;

    private string name;
    private bool errorPhoneNumber;
    private string phoneNumber;
    private string OldName;
    private string _email;
    private string OldPhoneNumber;
    private bool _editStatues = false;
    private ObservableCollection<UserConnectionViewModel> _userConnections;
    private int _remainingDaysCertificateValidity;
    private string _certCompanyName;
    private bool _isButtonVerifyVisible;
    private bool _isCertificateInfoVisible;
    private readonly ResourceManager _resourceManager;
    private string? _verifyAccountButtonText;
    private FileDialogService _fileDialogService;
    private readonly CsrService _csrService;
    /// <summary>
    /// Certificates with fewer days left than this are offered for renewal in checkCertificate.
    /// </summary>
    private const int CertificateRenewalThresholdDays = 60;
    private bool _isKemMigrationButtonVisible;
    private string? _kyberKeyStatusText;

    public UserArrayViewModel(ILogger<UserArrayViewModel> log,
        IUserDataService usermodel,
        IMessageBus eventAggregator,
        IFilterDialogManager filterDialogManager,
        FileDialogService fileDialogService,
        ITokenStorage tokenStorage,
        IAccountManager accountManager, CsrService csrService)
    {
        _log = log;


        _log.LogDebug($"Viewmodel Created");
        _eventAggregatorService = eventAggregator;
        _userModelManager = usermodel;
        _window = new ReactiveWindow<IActivatableView>();
        // Button texts are looked up in this resource set, and a missing key yields null text.
        _resourceManager = new ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(UserArrayViewModel).Assembly);
        _verifyAccountButtonText = _resourceManager.GetString("VerifyAccount");
        _filterDialogManager = filterDialogManager;
        _fileDialogService = fileDialogService;
        _accountManager = accountManager;

        _eventAggregatorService.Subscribe<AccountDataChanged>(_ => LoadUsers());
        _eventAggregatorService.Subscribe<AccountImportRequested>(_ => ImportUserAccount());
        _eventAggregatorService.Subscribe<CertificateAdded>(ToDoIfCertificatAdded);
        _eventAggregatorService.Subscribe<UserLogoutRequestedMessage>(a => LogoutUser(a.User));
        // IsOffline is on only while the bus reports SyncMode.Incremental, and any other mode
        // turns it off.
        _eventAggregatorService.Subscribe<ItemHolder>(a => IsOffline = a.Item == SyncMode.Incremental);
        _eventAggregatorService.Subscribe<AccountExportRequested>(a => ExportUserAccount());

        // The first load starts here without being awaited, so the list fills in after the
        // constructor returns.
        LoadUsers();

        // SettingsViewModel publishes GoogleCustomKeysChanged after custom Google keys are saved or deleted.
        _eventAggregatorService.Subscribe<GoogleCustomKeysChanged>(DisconnectGoogleDrive);

        _csrService = csrService;
    }

    public async void Logout(object sender)
    {
        // Callers must pass a UserConnectionViewModel, because the as-cast yields null for
        // anything else.
        var userConnection = sender as UserConnectionViewModel;
        await LogoutUser(userConnection.UserConnection);
    }



    public void checkCertificate()
    {
        RemainingDayCertificationValidity = CertificateHelper.GetDaysUntilExpiry(_accountManager.GetCertificate());
        CertCompanyName = CertificateHelper.GetIssuerCommonName(_accountManager.GetCertificate());

        // A result of -1 hides the info and shows the button with the VerifyAccount text. A result
        // of 30 shows both, with the UpdateAccountVerification text. A result of 90 shows the info
        // and hides the button.
        IsCertificateInfoVisible = !(RemainingDayCertificationValidity == -1);
        IsButtonVerifyVisible = ((RemainingDayCertificationValidity == -1) || (RemainingDayCertificationValidity < CertificateRenewalThresholdDays));

        if (RemainingDayCertificationValidity != -1 && RemainingDayCertificationValidity < CertificateRenewalThresholdDays)
            VerifyAccountButtonText = _resourceManager.GetString("UpdateAccountVerification");
        else
            VerifyAccountButtonText = _resourceManager.GetString("VerifyAccount");
    }

    public void ToDoIfCertificatAdded(CertificateAdded e)
    {
        checkCertificate();
    }

    public async void DisconnectGoogleDrive(GoogleCustomKeysChanged e)
    {
        // BusyStarted and BusyEnded bracket the logouts. Matches are copied out first, because
        // LogoutUser removes entries from the collection being enumerated.
        _eventAggregatorService.Publish(new BusyStarted());
        var userConnectionTempList = new ObservableCollection<UserConnection>();

        foreach(var userConnection in _userConnections)
        {
            // The trailing add-account entry has no UserConnection, so the null check skips it.
            // Only tokens whose provider is exactly "GoogleDrive" are chosen.
            if((userConnection.UserConnection != null) && (userConnection.UserConnection.AccessToken.Provider == "GoogleDrive"))
            {
                userConnectionTempList.Add(userConnection.UserConnection);
            }
        }
        foreach(var userConnection in userConnectionTempList)
        {
            await LogoutUser(userConnection);
        }
        _eventAggregatorService.Publish(new BusyEnded());
    }

    private async Task LogoutUser(UserConnection user)
    {
        try
        {
            if (user != null)
            {
                // The token is saved only after LogoutUser completes. An exception in either call
                // skips the removal below and is only logged.
                await user.LogoutUser();
                await _userModelManager.SaveToken(user.AccessToken);

                var test = new List<UserConnectionViewModel>();
                // Matches are compared by reference and removed after the loop, because changing
                // the collection inside the foreach would break the enumeration. Each match also
                // announces its removal on the bus.
                foreach (var userConnection in UserConnections)
                {
                    if (userConnection.UserConnection == user)
                    {
                        test.Add(userConnection);
                        _eventAggregatorService.Publish(new UserConnectionRemovedMessage(userConnection.UserConnection));
                    }
                }
                UserConnections.Remove(test);
            }
        }
        catch(Exception e)
        {
            _log.Log(LogLevel.Error, e.Message);
        }
    }

    /// <summary>
    /// Reads the profile and the connections from the user data service and rebuilds the bound
    /// state from them.
    /// </summary>
    private async Task LoadUsers()
    {
        
        var userProfile = await _userModelManager.LoadProfile();
        var loadedUsers = await _userModelManager.GetUserConnections();
        var newUserConnections = new ObservableCollection<UserConnectionViewModel>();
        // Each account gets an icon for its provider. The login shown is the user's login, or the
        // token's email when no user is attached.
        foreach (var user in loadedUsers)
        {
            var iconConverter = new DriveTypeConverter();
            var iconImage = iconConverter.GetDriveIcon(user.AccessToken.Provider);
            newUserConnections.Add(new UserConnectionViewModel
            {
                Login = user.User != null ? user.User.Login : user.AccessToken.Email,
                Icon = iconImage,
                UserConnection = user,
                IsButtonDrive = true
            });
        }

        // The last entry always has IsButtonDrive false and no UserConnection, and it stands for
        // the add-account button.
        newUserConnections.Add(new UserConnectionViewModel
        {
            IsButtonDrive = false
        }
        );

        // Replacing the whole collection raises one property change, after which SetTrayIconMenu
        // is called on the application.
        UserConnections = newUserConnections;
        ((App2)App2.Current).SetTrayIconMenu();
        // Without a profile the list is still replaced, but the profile fields, the certificate
        // state and the KEM status keep their previous values.
        if (userProfile == null)
        {
            return;
        }
        Email = userProfile?.Email;
        Name = userProfile?.Name;
        PhoneNumber = userProfile?.PhoneNumber;
        // This snapshot is what CancelEditPorfil restores.
        OldName = Name;
        OldPhoneNumber = PhoneNumber;
        checkCertificate();

        // KEM migration visibility
        bool kemAvailable = BackupKeyEncryptor.IsSupported;
        bool kyberEnabled = userProfile?.KemKeyPair != null;
        IsKemMigrationButtonVisible = !kyberEnabled && kemAvailable;
        // Unsupported wins even when a key pair exists. When supported, a key pair gives Enabled
        // and hides the button, and no key pair gives Disabled and shows it.
        KyberKeyStatusText = _resourceManager.GetString(
            !kemAvailable ? "KyberKeyStatusUnsupported" :
            kyberEnabled ? "KyberKeyStatusEnabled" :
            "KyberKeyStatusDisabled");
    }

    private Bitmap LoadBitmap(string uri)
    {
        return new Bitmap(AssetLoader.Open(new Uri(uri)));
    }

    public ObservableCollection<UserConnectionViewModel> UserConnections
    {
        get => _userConnections;
        set => this.RaiseAndSetIfChanged(ref _userConnections, value);
    }

    public int RemainingDayCertificationValidity
    {
        get => _remainingDaysCertificateValidity;
        set => this.RaiseAndSetIfChanged(ref _remainingDaysCertificateValidity, value);
    }
    public string CertCompanyName
    {
        get => _certCompanyName;
        set => this.RaiseAndSetIfChanged(ref _certCompanyName, value);
    }
    public bool IsButtonVerifyVisible
    {
        get => _isButtonVerifyVisible;
        set => this.RaiseAndSetIfChanged(ref _isButtonVerifyVisible, value);
    }
    public bool IsCertificateInfoVisible
    {
        get => _isCertificateInfoVisible;
        set => this.RaiseAndSetIfChanged(ref _isCertificateInfoVisible, value);
    }
    public string? VerifyAccountButtonText
    {
        get => _verifyAccountButtonText;
        set => this.RaiseAndSetIfChanged(ref _verifyAccountButtonText, value);
    }

    public bool IsOffline
    {
        get => _isOffline;
        set => this.RaiseAndSetIfChanged(ref _isOffline, value);
    }

    public string Email
    {
        get => _email;
        set => this.RaiseAndSetIfChanged(ref _email, value);
    }
    public string Name
    {
        get => name;
        set
        {
            this.RaiseAndSetIfChanged(ref name, value);
        }
    }
    public bool ErrorPhoneNumber
    {
        get => errorPhoneNumber;
        set
        {
            this.RaiseAndSetIfChanged(ref errorPhoneNumber, value);
        }
    }

    public string PhoneNumber
    {
        get => phoneNumber;
        set
        {
            // The literal "error" is never stored: it sets ErrorPhoneNumber and keeps the previous
            // number, while any other value clears the flag.
            if(value == "error")
            {
                ErrorPhoneNumber = true;
                return;
            }
            ErrorPhoneNumber = false;
            this.RaiseAndSetIfChanged(ref phoneNumber, value);
        }
    }
    public bool IsKemMigrationButtonVisible
    {
        get => _isKemMigrationButtonVisible;
        set => this.RaiseAndSetIfChanged(ref _isKemMigrationButtonVisible, value);
    }
    public string? KyberKeyStatusText
    {
        get => _kyberKeyStatusText;
        set => this.RaiseAndSetIfChanged(ref _kyberKeyStatusText, value);
    }

    public bool EditStatues
    {
        get => _editStatues;
        set
        {
            this.RaiseAndSetIfChanged(ref _editStatues, value);
        }
    }

    /// <summary>
    /// EditProfil toggles the mode, so cancel and confirm both leave edit mode by flipping it back.
    /// </summary>
    public void EditProfil()
    {
        EditStatues = !EditStatues;
    }

    public void CancelEditPorfil()
    {
        PhoneNumber = OldPhoneNumber;
        Name = OldName;
        EditProfil();
    }

    public void ConfirmEditProfil()
    {
        // Nothing happens while the phone number is flagged or the name is blank, and edit mode
        // stays on.
        if(!ErrorPhoneNumber && !string.IsNullOrWhiteSpace(Name))
        {
            _accountManager.UpdateContactDetails(Name, PhoneNumber);
            // LoadUsers is started but not awaited, and the snapshot is then taken from the
            // current fields.
            LoadUsers();
            OldPhoneNumber = PhoneNumber;
            OldName = Name;
            _eventAggregatorService.Publish(new ProfileEdited());

            EditProfil();
        }
    }

    public async void ExportUserAccount()
    {
        var FileDialog = new SaveFileDialog();

        _filterDialogManager.AddFiltersSaveFileDialog(FileDialog, "Account_Informations", "cydp");
        string? path = await FileDialog.ShowAsync(_window);

        // ShowAsync gives null on cancel, and the account is exported only once a path is chosen.
        // Write failures become localized notices, and an ArgumentNullException is logged as a
        // closed dialog.
        if (path != null)
        {
            var userToken = await _accountManager.ExportUserAsync();
            try
            {
                await File.WriteAllTextAsync(path, userToken);
            }
            catch (ArgumentNullException argNullEx)
            {
                _eventAggregatorService.Publish(new LocalizedText("ErrorAccessingFile", null, "Error"));
                _log.LogInformation($"Dialog closed before saving user account export : " + argNullEx.ToString());
            }
            catch (UnauthorizedAccessException unAccessEx)
            {
                _eventAggregatorService.Publish(new LocalizedText("ErrorAccesToFileDenied", null, "Error"));
                _log.LogInformation($"Error during export: Access denied: " + $"{unAccessEx}");
            }
            catch (IOException ioEx)
            {
                _eventAggregatorService.Publish(new LocalizedText("ErrorAccessingFile", null, "Error"));
                _log.LogError($"Error during export: " + $"{ioEx}");
            }
        }
    }

    public async void ImportUserAccount()
    {
        await _fileDialogService.PickFilesAsync(new FileDialogService.FilesPickedHandler(OnFileDialogResult), _window, LocalizedStrings.GetEnvPath(), "cydp", false);
    }

    /// <summary>
    /// Only the first picked file is read. A null array throws NullReferenceException, which is
    /// logged as a closed dialog. An empty array or unreadable content falls to the generic catch
    /// and publishes an error notice.
    /// </summary>
    private void OnFileDialogResult(string[] filePaths)
    {
        var userModel = new EncryptUser();
        try
        {
            using (var reader = new StreamReader(filePaths[0]))
            {
                var line = reader.ReadToEnd();
                userModel = _accountManager.DeserializeUser(line);
            }
            // Only the profile part of the imported account is saved here.
            _userModelManager.SaveProfile(userModel.UserProfile);
        }
        catch (NullReferenceException ex)
        {
            _log.LogInformation($"Dialog closed before picking user account import file : " + ex.ToString());
        }
        catch (Exception ex)
        {
            _eventAggregatorService.Publish(new LocalizedText("ErrorAccessingFile", null, "Error"));
            _log.LogError($"Error during user account import : " + ex.ToString());
        }
    }

    /// <summary>
    /// This method and the ones after it that only publish a message leave the work to the
    /// message's subscribers.
    /// </summary>
    public void OpenChangePasswordPopup()
    {
        _eventAggregatorService.Publish(new ChangePasswordRequested());
    }

    public void SwitchComponent()
    {
        _eventAggregatorService.Publish(new AddAccountRequested());
    }

    public void Disconnect()
    {
        _eventAggregatorService.Publish(new CacheResetMessage(false));
    }

    public void BridgeExport()
    {
        _eventAggregatorService.Publish(new BridgeExportRequestedMessage());
    }

    public void SaveAccountOnLormeto()
    {
        _eventAggregatorService.Publish(new SaveAccountOnLormetoRequested());
    }

    public void VerifyAccount()
    {
        // Purposely delegate onto a background thread so as not to block UI thread.
        _ = Task.Run(() => _csrService.VerifyAccountOwner(GetCurrentCertificateOrganizationId()));
    }

    public void UpgradeToPostQuantum()
    {
        _eventAggregatorService.Publish(new KemMigrationRequested());
    }

    private Guid? GetCurrentCertificateOrganizationId()
    {
        // The certificate's organizational unit must parse as a GUID. Any other text, or none,
        // gives null, which VerifyAccount passes on unchanged.
        return Guid.TryParse(CertificateHelper.GetSubjectOrganizationalUnit(_accountManager.GetCertificate()), out Guid organizationId) ? organizationId : null;
    }
}
