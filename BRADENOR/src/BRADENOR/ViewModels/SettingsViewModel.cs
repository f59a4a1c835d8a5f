/*
 * Keeps the settings screen's state and writes each change straight to its store: the download
 * path and inactivity timeout go to the settings store, the language to the localization manager,
 * and the custom Google keys to the certificate locator. Bindable properties raise change
 * notifications. Four flags together decide which parts of the custom-key form are shown:
 * CustomKeyExists, IsCustomKeyEditing, IsAddKeyVisible and IsButtonAddCustomKeyExists, and
 * setVisiblity derives IsAddKeyVisible from the first two. AccountUnlocked and
 * CloseDropDownMessage arrive from the message bus, while GoogleCustomKeysChanged and error
 * notices are published to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using App.Drives;
using App.Providers;
using Core;
using App.Configuration;
using Avalonia.Media.Imaging;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using System.Reactive.Linq;

namespace BRADENOR.ViewModels;

/// <summary>
/// Backs the settings screen: download folder, language, inactivity timeout and an optional custom
/// Google client id and secret. The custom key fields are filled only when AccountUnlocked arrives,
/// not here.
/// </summary>
public class SettingsViewModel : ViewModelBase, ISettingsViewModel
{
    private ISettingsStore _settings;
    private FilePathProvider _tools;
    private string _downloadPath;
    private Window _window;
    private bool _isPopupVisible;
    private ILogger<SettingsViewModel> _log;
    private string _version = "1.0.396-1389265";
    private LocalizationManager _localizationManager;
    private Dictionary<string, Models.Localization> _languages;
    private Models.Localization _selectedLanguage;
    private int _selectedInactivityTimeout;
    /// <summary>
    /// The offered timeout values come from InactivityTimeout.Choices and are fixed when the view
    /// model is built.
    /// </summary>
    public IReadOnlyList<int> InactivityTimeoutChoices { get; } = BRADENOR.Models.InactivityTimeout.Choices();
    private string _clientId;
    private CertificateLocator _secureSettingsProvider;
    private string _secretCode;
    private Dictionary<string, string> _settingsDic;
    private bool _customKeyExists;
    private bool _isCustomKeyEditing;
    private bool _isAddKeyVisible;
    private bool _isButtonAddCustomKeyVisible;
    private IMessageBus _eventAggregatorService;

    public SettingsViewModel(FilePathProvider tools, ISettingsStore settings,
        ILogger<SettingsViewModel> logger,
        LocalizationManager localizationManager, CertificateLocator config, IMessageBus eventAggregator)
    {
        _tools = tools;
        _settings = settings;
        // This window's only use is as the owner passed to the folder dialog in
        // ChangeDownloadPath.
        _window = new ReactiveWindow<IActivatableView>();
        _downloadPath = _settings.GetDownloadPath();
        _localizationManager = localizationManager;
        _secureSettingsProvider = config;

        _eventAggregatorService = eventAggregator;

        IsPopupVisible = false;
        _log = logger;
        _log.LogInformation("SettingsViewModel is created");
        Languages = _localizationManager.GetAvailableLanguages();
        // Because this goes through the SelectedLanguage setter, SetLanguage is called once here
        // with the current language's code.
        SelectedLanguage = _localizationManager.GetCurrentLanguage(Languages);
        // The field is set directly, so the setter does not write the loaded value back to the
        // settings store.
        _selectedInactivityTimeout = _settings.GetInactivityTimeout();

        // InitializeAsync is async void, so the bus does not wait for the secure settings to be
        // read.
        eventAggregator.Subscribe<AccountUnlocked>(InitializeAsync);
        _eventAggregatorService.Subscribe<CloseDropDownMessage>(CloseForm);
    }

    private async void InitializeAsync(AccountUnlocked e)
    {
        // If the dictionary is null, ClientId keeps whatever it held, and CustomKeyExists below is
        // derived from that value.
        _settingsDic = await _secureSettingsProvider.GetSettingsDic();

        if (_settingsDic != null){
            // A missing entry comes back as "", so an account with no saved key ends with
            // CustomKeyExists false and the add button shown.
            ClientId = await _secureSettingsProvider.GetSettingOrDefaultAsync("CustomGoogleClientId", "");
            SecretCode = await _secureSettingsProvider.GetSettingOrDefaultAsync("CustomGoogleClientSecret", "");
        }

        CustomKeyExists = (!string.IsNullOrEmpty(ClientId));
        IsButtonAddCustomKeyExists = !CustomKeyExists; 
        
    }



    /// <summary>
    /// This value is computed on each read, so the ClientId and SecretCode setters raise its change
    /// notice by hand. For example, "a" with " " gives false because the secret is only whitespace.
    /// </summary>
    public bool CanValidate =>
    !string.IsNullOrWhiteSpace(ClientId) &&
    !string.IsNullOrWhiteSpace(SecretCode);

    public string DownloadPath
    {
        get => _downloadPath;
        private set => this.RaiseAndSetIfChanged(ref _downloadPath, value);
    }

    public bool IsPopupVisible
    {
        get => _isPopupVisible;
        set => this.RaiseAndSetIfChanged(ref _isPopupVisible, value);
    }
    public bool IsButtonAddCustomKeyExists { get => _isButtonAddCustomKeyVisible; 
        set => this.RaiseAndSetIfChanged(ref _isButtonAddCustomKeyVisible, value); }
    public bool IsAddKeyVisible { get => _isAddKeyVisible; 
        set => this.RaiseAndSetIfChanged(ref _isAddKeyVisible, value); }
    public bool CustomKeyExists
    {
        get => _customKeyExists;
        set => this.RaiseAndSetIfChanged(ref _customKeyExists, value);
    }
    public bool IsCustomKeyEditing
    {
        get => _isCustomKeyEditing;
        set => this.RaiseAndSetIfChanged(ref _isCustomKeyEditing, value);
    }
    public string ClientId
    {
        get => _clientId;
        set
        {
            this.RaiseAndSetIfChanged(ref _clientId, value);
            this.RaisePropertyChanged(nameof(CanValidate));
        }

    }

    public string SecretCode
    {
        get => _secretCode;
        set
        {
            this.RaiseAndSetIfChanged(ref _secretCode, value);
            this.RaisePropertyChanged(nameof(CanValidate));
        }
    }

    public string Version
    {
        get => _version;
        set => this.RaiseAndSetIfChanged(ref _version, value);
    }

    public Dictionary<string, Models.Localization> Languages
    {
        get => _languages;
        set => this.RaiseAndSetIfChanged(ref _languages, value);
    }
    public Models.Localization SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            this.RaiseAndSetIfChanged(ref _selectedLanguage, value);
            // SetLanguage runs on every assignment, even when RaiseAndSetIfChanged found no
            // change, and it receives null when the value is null.
            _localizationManager.SetLanguage(value?.Code);
        }
    }
    public int SelectedInactivityTimeout
    {
        get => _selectedInactivityTimeout;
        set
        {
            this.RaiseAndSetIfChanged(ref _selectedInactivityTimeout, value);
            // The timeout is also persisted on every assignment.
            _settings.SetInactivityTimeout(value);
        }
    }


    public bool IsSettingsViewVisible { get; set; }

    /// <summary>
    /// Function that instanciates and manages the path to save local files, allows the user to choose one.
    /// </summary>
    public async void ChangeDownloadPath()
    {
        var openFolderDialog = new OpenFolderDialog();
        // ShowAsync yields null when the user cancels. The old path is then kept, but it is still
        // written back to the store below.
        var selectedPath = await openFolderDialog.ShowAsync(_window);

        if (selectedPath != null)
        {
            DownloadPath = selectedPath;
        }
        _settings.SetDownloadPath(DownloadPath);
    }

    public void ShowPopup()
    {
        IsPopupVisible = true;
    }

    public void ClosePopup()
    {
        IsPopupVisible = false;
    }

    /// <summary>
    /// Stores both values exactly as typed. GoogleCustomKeysChanged makes UserArrayViewModel log out every Google
    /// Drive connection.
    /// </summary>
    public async Task ValidateCommand()
    {
        await _secureSettingsProvider.CreateSetting("CustomGoogleClientId", ClientId);
        await _secureSettingsProvider.CreateSetting("CustomGoogleClientSecret", SecretCode);
        // CustomKeyExists must be set before setVisiblity, which reads it. With true,
        // IsAddKeyVisible ends up false.
        CustomKeyExists = true;
        setVisiblity(false);
        _eventAggregatorService.Publish(new GoogleCustomKeysChanged());
    }

    public async Task RedirectToLormeto()
    {
        try
        {
            // Recover the lormeto url
            var settingsDic = await _secureSettingsProvider.GetSettingsDic();
            // A missing tutorial entry and a failed launch, rethrown as ApplicationException, both
            // land in the outer catch, which logs and publishes one generic notice. The popup
            // closes in every case.
            if (!settingsDic.TryGetValue("GoogleCustomKeysTutorial", out string? url))
            {
                throw new KeyNotFoundException();
            }

            // Open the url link
            try
            {
                // With UseShellExecute the URL goes to the system's default handler instead of
                // being started as a program.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                throw new ApplicationException();
            }


        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Erreur lors de la redirection vers le tutoriel");
            _eventAggregatorService.Publish(new LocalizedNotice("Error while retrieving the link"));
        }
        finally
        {
            ClosePopup();
        }
    }

    /// <summary>
    /// Only the typed fields are cleared. The stored keys and CustomKeyExists are left unchanged.
    /// </summary>
    public void CancelCommand()
    {
        IsButtonAddCustomKeyExists = true;
        setVisiblity(false);

        ClientId = "";
        SecretCode = "";
    }

    /// <summary>
    /// setVisiblity(true) hides the add-key area, and the add button is hidden as well.
    /// </summary>
    public void StartEditingCustomKey()
    {
        setVisiblity(true);
        IsButtonAddCustomKeyExists = false;
    }

    /// <summary>
    /// Clears both stored values by writing null, then publishes GoogleCustomKeysChanged so Google Drive
    /// connections are dropped, as after saving new keys.
    /// </summary>
    public async Task DeleteCustomKeys()
    {
        await _secureSettingsProvider.CreateSetting("CustomGoogleClientId", null);
        await _secureSettingsProvider.CreateSetting("CustomGoogleClientSecret", null);

        // Nulling both fields makes CanValidate false, so the form cannot be resubmitted with the
        // deleted values.
        ClientId = null;
        SecretCode = null;

        // As in ValidateCommand, CustomKeyExists is updated before setVisiblity, so here
        // IsAddKeyVisible comes out true.
        CustomKeyExists = false;
        setVisiblity(false);
        IsButtonAddCustomKeyExists = true;

        _eventAggregatorService.Publish(new GoogleCustomKeysChanged());
    }

    private void CloseForm(CloseDropDownMessage e)
    {
        // Closing the drop-down leaves edit mode. The add button shows again only when no key is
        // stored.
        IsButtonAddCustomKeyExists = !CustomKeyExists;
        setVisiblity(false);
    }

    /// <summary>
    /// IsAddKeyVisible is true only when not editing and no custom key exists. Editing gives false,
    /// and not editing with a stored key also gives false. Callers must update CustomKeyExists
    /// first.
    /// </summary>
    private void setVisiblity(bool isEditing)
    {
        IsCustomKeyEditing = isEditing;
        IsAddKeyVisible = !IsCustomKeyEditing && !CustomKeyExists;
    }
}  
