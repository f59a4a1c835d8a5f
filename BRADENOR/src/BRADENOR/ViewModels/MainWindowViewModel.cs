/*
 * Drives the main window: which popups and pages show, creating or unlocking the account with a
 * password, key upgrades, the bulk progress panel, the update prompt and routed popups. The
 * constructor picks the first popup from whether a profile file exists, then subscribes handlers
 * to message types on the bus, so most work starts when another component publishes a message.
 * Handlers either flip bound flags or call Navigate, which resets Router to one new popup view
 * model. The unlocked keys in the crypt tool, _resetUserProfile and the NavPopUpString wizard
 * position are shared by several flows. Password must stay filled between an unlock or upgrade
 * prompt and the step that reads it, and those steps clear it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using App.Alerts;
using App.Configuration;
using App.Drives;
using App.Providers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Core;
using SELSAVIA.Requestor.Requestor;
using BRADENOR.Models;
using BRADENOR.Services.KeyUpgrades;
using BRADENOR.ViewModels.Interfaces;
using LanroRen.Core;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;
using ReactiveUI;
using AuthCallback;

namespace BRADENOR.ViewModels;

public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel, ICYDScreen
{
	private readonly IHttpRequestor _requestor;
	/// <summary>
	/// Ordered wizard page names. Moove moves through them by index offset, and GoToRecoverAccount
	/// and RedirectToRestoreAccount jump to fixed indices 6 and 7, so reordering this array changes
	/// every wizard transition.
	/// </summary>
	public static readonly string[] NavPopUp = Constants.NavPopUp;
	/// <summary>
	/// Component names are stored in NavigationState and SelectedButton by SetComponent, and the
	/// button label fields below start with the same strings.
	/// </summary>
	public const string USER_ARRAY = "UserArray";
	public const string CLOUDS = "Clouds";
	public const string SETTINGS = "Settings";
	public const string CONTACTS = "Contacts";
	public const string READFILES = "ReadFile";

	/// <summary>
	/// Navigate replaces its stack with a single popup, and a subscription in the constructor turns
	/// its current view model into IsRouterModalVisible.
	/// </summary>
	public RoutingState Router { get; } = new RoutingState(null);

	private bool _saveKeyPopupVisible;
	private string _navigationState;
	private readonly ILogger _logger;
	private string _navPopUpString;
	private bool _isSelected;
	private string _headerText;
	private bool _offlineMode;
	private bool _isSpinnerVisible;
	private bool _isPasswordPopupVisible;
	private bool _isWelcomePagePopupVisible;
	private bool _isUserProfileLoading;
	private bool _isSaveKeyPopupsVisible;

	private bool _isKeyUpgradeProposalPopupVisible;
	private bool _isKeyUpgradeResavePopupVisible;
	/// <summary>
	/// Holds at most one pairing link received while locked; a newer link overwrites it, and
	/// FollowPairingLinkAwaitingUnlock clears it before replaying it.
	/// </summary>
	private string _pairingLinkAwaitingUnlock;
	private bool _isKeyUpgradePasswordError;
	private string _keyUpgradePasswordErrorText;
	/// <summary>
	/// Every injected upgrade; ProposeKeyUpgrades keeps the ones whose IsNeeded returns true for
	/// the profile, in this order.
	/// </summary>
	private readonly IEnumerable<IKeyUpgrade> _keyUpgrades;
	/// <summary>
	/// When true, Moove does not step the wizard and instead closes it and shows the password popup
	/// again.
	/// </summary>
	private bool _isContextFromResetPassword;
	private bool _isTwoDifferentKeysPopupVisible;

	private bool _isRouterModalVisible;

	private string _password;
	private string _verifPassword;
	private string _Name;
	private string _cloudsButton = CLOUDS;
	private string _contactsButton = CONTACTS;
	private string _settingsButton = SETTINGS;
	private string _userEmail;
	/// <summary>
	/// Wizard page saved just before a network step, so MooveAfterError can tell which offset
	/// brings the user back.
	/// </summary>
	public string _lastStatePopUpNav;
	private IMessageBus _eventAggregatorService;
	private IAppSettings _httpErrorMessageProvider;
	private ICryptToolProvider _cryptToolProvider;
	private ISettingsStore _settings;
	private IUserDataService _userConnectionModelManager;
	private readonly IRequestAuthenticator _authenticator;
	protected readonly IAesKeyManager _aesKeyManager;
	protected readonly IEncryptManager _encryptManager;
	private IAccountManager _accountManager;
	private bool _isConfirmPopupVisible;
	/// <summary>
	/// Set by ConfirmUpdate when the update file is not ready yet; the UpdateDownloaded handler
	/// restarts the app as soon as it sees it true.
	/// </summary>
	private bool _userConfirmedUpdate;

	private bool _isUpdateAvailableButtonVisible;
	private bool _isUpdateReadyToInstall;
	private bool _isUpdateConfirmPopupVisible;

	private FileDialogService _fileDialogService;
	private Window _window;
	private bool _checkboxPopup;
	private string _firstname;
	private string _phoneNumber;
	private bool _isDeletePopupVisible;
	/// <summary>
	/// 70 when the side menu is collapsed and 180 when expanded, as set by changeExpanded.
	/// </summary>
	private int _menuWidth;
	private string _firstLetterName;
	private bool _isExpanded;
	private bool _isHover;
	private string _SelectedButton;
	public string _ErrorMessage;
	private bool _isLostKeyPopupVisible;
	private bool _ErrorPassword;
	private bool _CGUAccepted;
	private bool _ErrorEmailEmpty;
	private bool _ErrorSecondaryEmailEmpty;
	private string _confirmEmail;
	private bool _ErrorNameEmpty;
	private bool _ErrorPasswordEmpty;
	private bool _ErrorPasswordEmptyVerify;
	private bool _ErrorPhoneNumber;
	private bool _ErrorMail;
	private readonly System.Resources.ResourceManager _resourceManager;
	private bool _isRegisterPopinVisible;
	private ConnectivityMonitor ConnectionChecker;
	private IBackgroundService _timeoutService;
	private bool _isTimeoutPopupVisible;
	/// <summary>
	/// Public RSA export produced during Register; GetUnencryptedKeyPairForBackup prefers it over a
	/// fresh export.
	/// </summary>
	private string _uncryptedKeyPair;
	private bool _isConnectionHelpVisible;
	/// <summary>
	/// Account under import or reset, set by the IMPORT start action, the file picker, and the
	/// reset-password and two-keys messages; ResetPassword reads its UserProfile.
	/// </summary>
	private EncryptUser _resetUserProfile;
	private readonly AppServiceProvider _serviceProvider;
	private EncryptForViewModel _encryptForViewModel;
	private bool _isCertificationPopupVisible;
	private CertificateLocator _secureSettingsProvider;
	private ViewModelFactory _viewModelFactory;
	private CsrService _csrService;
	/// <summary>
	/// Both start enabled; Register and SetUserPassword disable theirs while running and re-enable
	/// it in finally, even on failure.
	/// </summary>
	private bool _isRegisterEnabled = true;
	private bool _isPasswordEnabled = true;
	/// <summary>
	/// Starts empty rather than null, so bindings and loops over it work before any proposal.
	/// </summary>
	private IReadOnlyList<IKeyUpgrade> _pendingKeyUpgrades = Array.Empty<IKeyUpgrade>();

	/// <summary>
	/// Stores the services, chooses the opening popup and wires every bus handler. Handlers
	/// registered here run whenever their message is published, for as long as the bus keeps them.
	/// </summary>
	public MainWindowViewModel(ILogger<MainWindowViewModel> log, FilePathProvider tools, ISettingsStore settings,
		IMessageBus eventAggregator, IStartManagerService startManagerService,
		ICryptToolProvider cryptToolProvider, IUserDataService userConnectionModelManager,
		ConnectivityMonitor connectionChecker, IBackgroundService timeoutService, IHttpRequestor requestor, IAccountManager accountManager,
		FileDialogService fileDialogService, AppServiceProvider serviceProvider, IAppSettings httpErrorMessageProvider,
		CertificateLocator secureSettingsProvider, ViewModelFactory viewModelFactory, CsrService csrService,
		IRequestAuthenticator authenticator, IEnumerable<IKeyUpgrade> keyUpgrades)
	{
		_keyUpgrades = keyUpgrades;
		_viewModelFactory = viewModelFactory;
		_serviceProvider = serviceProvider;
		_accountManager = accountManager;
		_logger = log;
		_requestor = requestor;
		_authenticator = authenticator;
		_fileDialogService = fileDialogService;
		_httpErrorMessageProvider = httpErrorMessageProvider;
		// Used as the parent window passed to the file picker in ImportAccountWithoutPassWord.
		_window = new ReactiveWindow<IActivatableView>();
		_settings = settings;
		_secureSettingsProvider = secureSettingsProvider;
		_csrService = csrService;
		_logger.LogInformation("Runtime Windows");
		_logger.LogInformation("Created MainWindowViewModel");

		ConnectionChecker = connectionChecker;
		_navPopUpString = "WelcomePage";
		_timeoutService = timeoutService;
		_isExpanded = false;
		_isTwoDifferentKeysPopupVisible = false;
		_saveKeyPopupVisible = false;
		_isHover = false;
		_isSelected = false;
		_isSpinnerVisible = false;
		// No profile file shows the welcome popup. With a file, the loading flag stays true until
		// InitializeUserProfileAsync chooses between the password and lost-key popups.
		var hasProfileOnDisk = File.Exists(tools.GetProfileFilePath());
		_isWelcomePagePopupVisible = hasProfileOnDisk == false;
		_isRegisterPopinVisible = false;
		_isPasswordPopupVisible = false;
		_isUserProfileLoading = hasProfileOnDisk;
		_isConfirmPopupVisible = false;
		_userConfirmedUpdate = false;
		_isUpdateAvailableButtonVisible = false;
		_isUpdateReadyToInstall = false;
		_isUpdateConfirmPopupVisible = false;
		_isTimeoutPopupVisible = false;
		// Pre-ticks the minimize checkbox from the stored setting, which ConfirmMinimzedPopup
		// writes back.
		_checkboxPopup = settings.IsMinimizeMessageDisplayed();
		_menuWidth = 70;

		_ErrorPassword = false;
		_ErrorPhoneNumber = false;
		_ErrorMail = false;
		_ErrorEmailEmpty = false;
		_ErrorNameEmpty = false;
		_ErrorPasswordEmpty = false;
		_ErrorPasswordEmptyVerify = false;
		_isCertificationPopupVisible = false;
		_firstLetterName = "";
		_headerText = "";
		// Initial offline flag from the connectivity monitor; OnlineOrOfflineAction keeps it
		// current afterwards.
		_offlineMode = ConnectionChecker.IsOnline == false;
		NavigationState = CLOUDS;
		_eventAggregatorService = eventAggregator;
		_eventAggregatorService.Publish(new FlagHolder());
		_eventAggregatorService.Subscribe<LocalizedText>(ManageError);
		_eventAggregatorService.Subscribe<LocalizedNotice>(ManageModalError);
		_eventAggregatorService.Subscribe<TextHolder>(ManageModalSuccess);
		_eventAggregatorService.Subscribe<CacheResetMessage>(Disconnect);
		_eventAggregatorService.Subscribe<AccountUnlocked>(FollowPairingLinkAwaitingUnlock);
		// Spinner toggles are set directly, without posting to the UI thread.
		_eventAggregatorService.Subscribe<BusyStarted>(_ => IsSpinnerVisible = true);
		_eventAggregatorService.Subscribe<BusyEnded>(_ => IsSpinnerVisible = false);
		_eventAggregatorService.Subscribe<ImportedProfileSaved>(_ => SwitchPopInAfterImport());
		_eventAggregatorService.Subscribe<AddAccountRequested>(_ => SwitchComponentToAddAccount());
		_eventAggregatorService.Subscribe<ItemHolder>(a => OnlineOrOfflineAction(a));
		_eventAggregatorService.Subscribe<NameHolder>(a => SetComponent(a.Name));
		_eventAggregatorService.Subscribe<DeletePopupShowEvent>(_ => IsDeletePopupVisible = true);
		_eventAggregatorService.Subscribe<EnabledHolder>(a => IsDeletePopupVisible = a.GetEnabled());
		// Refreshes the header from the saved profile name; the HeaderText setter also updates
		// FirstLetterName.
		_eventAggregatorService.Subscribe<ProfileEdited>(_ =>
			HeaderText = _userConnectionModelManager.GetProfile().Name
		);
		// Progress panel lifecycle: ProgressStarted resets it, each LabeledFlag updates the
		// counts, and UserConnectionInfo shows the final text.
		_eventAggregatorService.Subscribe<LabeledFlag>(UpdateProgress);
		_eventAggregatorService.Subscribe<UserConnectionInfo>(EndProgress);
		_eventAggregatorService.Subscribe<ProgressStarted>(StartProgress);
		_eventAggregatorService.Subscribe<EncryptedUserHolder>(OnResetPasswordEventCatch);
		_eventAggregatorService.Subscribe<StartupRequest>(OnStartAction);
		_eventAggregatorService.Subscribe<CloseDropDownMessage>(CloseEncryptForPopup);
		_eventAggregatorService.Subscribe<CryptoUserHolder>(OnTwoDifferentKeyEventCatch);
		_eventAggregatorService.Subscribe<EncryptViewModelCreateEvent>(CreateEncryptViewModel);
		_eventAggregatorService.Subscribe<CertificateRequestSent>(CSRSent);
		_eventAggregatorService.Subscribe<SaveAccountOnLormetoRequested>(OpenSaveAccountOnLormetoPopup);
		_eventAggregatorService.Subscribe<AccountCertificationRequiredEvent>(AccountCertificationRequired);
		_eventAggregatorService.Subscribe<ChangePasswordRequested>(OnChangePasswordRequested);
		// The Nextcloud gateway's hand-ons: the connect popup the file browser asks for, and the
		// approval of a client signing in.
		_eventAggregatorService.Subscribe<NextcloudClientConnectRequested>(_ => Dispatcher.UIThread.Post(() => Navigate<NextcloudClientConnectPopupViewModel>()));
		// Posted to the UI thread because Navigate changes the router; the approval request is
		// handed to the popup after navigation.
		_eventAggregatorService.Subscribe<SELSAVIA.NextcloudGateway.ClientApproval>(request =>
			Dispatcher.UIThread.Post(() => Navigate<NextcloudClientApprovalPopupViewModel>(vm => vm.Approval = request)));

		// Example: routing AlertViewModel or clearing the stack to null gives false, and any other
		// popup gives true, so alerts do not count as a modal.
		Router.CurrentViewModel.Subscribe(vm =>
		{
			Dispatcher.UIThread.Post(() =>
			{
				IsRouterModalVisible = vm is not null and not AlertViewModel;
			});
		});

		_eventAggregatorService.Subscribe<KemMigrationRequested>(OnKemMigrationRequested);

		_eventAggregatorService.Subscribe<UpdateAvailable>(_ =>
		{
			Dispatcher.UIThread.Post(() =>
			{
				IsUpdateAvailableButtonVisible = true;
			});
		});

		// If ConfirmUpdate was already called, the app restarts as soon as the download finishes;
		// otherwise ConfirmUpdate restarts it later.
		_eventAggregatorService.Subscribe<UpdateDownloaded>(_ =>
		{
			Dispatcher.UIThread.Post(() =>
			{
				IsUpdateReadyToInstall = true;
				if (_userConfirmedUpdate)
				{
					((App2)Application.Current).RestartForUpdate();
				}
			});
		});
		_cryptToolProvider = cryptToolProvider;
		_userConnectionModelManager = userConnectionModelManager;
		// Localized strings are looked up by key here; ResourceManager.GetString returns null for
		// an unknown key.
		_resourceManager = new System.Resources.ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(MainWindowViewModel).Assembly);

		// Not awaited; load failures become a null profile in LoadUserProfileOrNullAsync, so no
		// exception escapes.
		if (hasProfileOnDisk)
		{
			// Load the user profile in background to avoid blocking window activation
			_ = InitializeUserProfileAsync();
		}

		// Scheduled on the main thread scheduler, so command-line start actions run after the
		// constructor has finished wiring the handlers.
		RxApp.MainThreadScheduler.Schedule(() => _ = ProcessCommandLineAsync(startManagerService));

		Router.NavigationStack.Clear();
	}

	/// <summary>
	/// Runs unawaited from the constructor, so every exception is caught and logged here instead of
	/// going unobserved.
	/// </summary>
	private async Task ProcessCommandLineAsync(IStartManagerService startManagerService)
	{
		try
		{
			await startManagerService.ProcessCommandLineForUis();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error while processing command line");
		}
	}

	/// <summary>
	/// Navigates on the publisher's thread, unlike AccountCertificationRequired, which posts to the
	/// UI thread first.
	/// </summary>
	private void CSRSent(CertificateRequestSent @event)
	{
		Navigate<CertifRequestSentPopupViewModel>();
	}

	private void AccountCertificationRequired(AccountCertificationRequiredEvent @event)
	{
		Dispatcher.UIThread.Post(() =>
		{
			Navigate<AccountCertificationRequiredPopupViewModel>(vm =>
			{
				vm.Message = @event.GetMessage();
			});
		});
	}

	private void OnChangePasswordRequested(ChangePasswordRequested @event)
	{
		Navigate<ChangePasswordPopupViewModel>();
	}

	/// <summary>
	/// An async void bus handler, so the outer catch logs any failure as a warning instead of
	/// letting it escape. Each action constant is tested in its own if, and the matching branch
	/// does the work.
	/// </summary>
	private async void OnStartAction(StartupRequest action)
	{
		_logger.LogInformation($"Start Action: {action.Action}");
		try
		{
			if (action.Action == Constants.StartAction.IMPORT)
			{
				// The checked import is kept in _resetUserProfile, where ResetPassword later reads
				// it.
				_resetUserProfile = _accountManager.CheckUserKeys(_accountManager.DeserializeUser(action.Argument));
			}

			if (action.Action == Constants.StartAction.IMPORTCONTACT)
			{
				await _serviceProvider.GetContactManager().ImportContactFromScheme(action.Argument);
			}

			if (action.Action == Constants.StartAction.CRYPTFOR)
			{
				// Created and launched on the UI thread because EncryptFVM is a bound property
				// that the window displays.
				await Dispatcher.UIThread.InvokeAsync(async () =>
				{
					EncryptFVM = new EncryptForViewModel(_serviceProvider.GetLoggerFactory(),
						action.Argument,
						_serviceProvider,
						_eventAggregatorService,
						_serviceProvider.GetFileManager());
					await EncryptFVM.launch();
				});
			}

			if (action.Action == Constants.StartAction.IMPORTCERTIFICAT)
			{
				_ = _userConnectionModelManager.GetProfile().KeyPair;
				// The certificate must match the current RSA public key and UserEmail; otherwise
				// an error text is published and nothing is stored.
				AsymmetricCipherKeyPair asymmetricCipherKeyPair = _cryptToolProvider.PostQuantumAgility.ToRsaKeyPair();
				if (CertificateHelper.IsCertificateValidFor(action.Argument, asymmetricCipherKeyPair.Public, UserEmail) == false)
				{
					_eventAggregatorService.Publish(new LocalizedText("Le certificat n'est pas valide", null, "Error"));
					return;
				}

				// The certificate is stored before the session check, so when the check fails it
				// stays saved while the popup reports the error.
				_accountManager.SetCertificate(action.Argument);
				if (await _userConnectionModelManager.CheckSession() == false)
				{
					Dispatcher.UIThread.Post(() =>
					{
						Navigate<CertifRequestSentPopupViewModel>(a =>
						{
							_logger.LogError("Error sending certificate to Golden");
							_eventAggregatorService.Publish(new LocalizedText(_resourceManager.GetString("ErrorCertificateToGolden"), null, "Error"));
						});
					});
					return;
				}

				// Success path: switch to the user array, show the verified popup whose close
				// proposes a backup resave, then announce CertificateAdded.
				SetComponent(USER_ARRAY);
				Dispatcher.UIThread.Post(() =>
				{
					Navigate<CertifRequestSentPopupViewModel>(a =>
					{
						a.IsVerified = true;
						a.OnClose = ProposeBackupUpdate;
					});
				});
				_eventAggregatorService.Publish(new CertificateAdded());
			}

			if (action.Action == Constants.StartAction.REGISTERORGANIZATION)
			{
				// The argument must parse as a Guid; for example "abc" publishes the InvalidUUID
				// text and creates nothing.
				if (!Guid.TryParse(action.Argument, out var organizationId))
				{
					_eventAggregatorService.Publish(new LocalizedText(_resourceManager.GetString("InvalidUUID"), null, "Error"));
					return;
				}
				// Organization creation runs on the thread pool so the UI thread stays free.
				await Task.Run(() => _csrService.CreateOrganizationFromCSRAsync(organizationId));
			}

			if (action.Action == Constants.StartAction.GOLDENURL)
			{
				UserProfile profile = _userConnectionModelManager.GetProfile();
				// The organization id comes from the certificate subject's organizational unit; a
				// null profile, a missing certificate or an empty unit stops here with an error.
				string organizationId = CertificateHelper.GetSubjectOrganizationalUnit(profile?.Certificat?.Trim());
				if (string.IsNullOrWhiteSpace(organizationId))
				{
					_eventAggregatorService.Publish(new LocalizedText(_resourceManager.GetString("ErrorNoOrganization"), null, "Error"));
					return;
				}
				AsymmetricCipherKeyPair asymmetricCipherKeyPair = _cryptToolProvider.PostQuantumAgility.ToRsaKeyPair();
				var token = BackupKeyEncryptor.CreateTokenFromKeyPair(asymmetricCipherKeyPair, profile?.Email, organizationId);
				// The token goes in the URL fragment after "#token=", which browsers do not send
				// to the server in the request; the base address comes from settings with a
				// built-in default.
				var adminFront = (await _secureSettingsProvider.GetSettingOrDefaultAsync("adminFront", "https://app.lormeto.example/static/")) + "#token=" + token;
				_logger.LogInformation("Opening golden");
				OpenInBrowser(adminFront);
			}

			if (action.Action == Constants.StartAction.PAIR)
			{
				OnPairingLink(action.Argument);
			}
		}
		catch (Exception ex)
		{
			_logger.LogWarning(ex, $"Error processing start action: {action.Action}");
		}
	}

	/// <summary>
	/// Handles a pairing link: it is held while locked, rejected when invalid, and otherwise opens
	/// the trust popup or goes straight to pairing.
	/// </summary>
	private void OnPairingLink(string query)
	{
		AsymmetricCipherKeyPair keyPair = _cryptToolProvider.PostQuantumAgility.ToRsaKeyPair();
		// With no RSA key pair, the account is still locked. The link is kept, and the
		// AccountUnlocked published after an unlock or register replays it through
		// FollowPairingLinkAwaitingUnlock. A newer link overwrites an older one.
		if (keyPair == null)
		{
			// Still locked: keep the link and replay it once the account is unlocked
			_logger.LogInformation("Pairing link kept until the account is unlocked");
			_pairingLinkAwaitingUnlock = query;
			return;
		}

		// Parse returns null for a link it cannot read; the user then sees the unsupported-link
		// text.
		PairingLink link = PairingLink.Parse(query);
		if (link == null)
		{
			_logger.LogWarning("Pairing link refused: not a valid link");
			_eventAggregatorService.Publish(new LocalizedText("ErrorUnsupportedLink"));
			return;
		}

		var popups = new PairingPopups(this, link);
		// A domain pinned in the profile skips the trust popup. ShowPlatformTrust is posted
		// because Navigate must run on the UI thread, and StartPairing posts its own navigation.
		if (PinnedPlatformStore.GetPinnedPlatforms(_userConnectionModelManager.GetProfile()).Contains(link.Domain))
		{
			popups.StartPairing(link);
		}
		else
		{
			Dispatcher.UIThread.Post(popups.ShowPlatformTrust);
		}
	}

	/// <summary>
	/// Replays a pairing link received while the account was locked.
	/// </summary>
	private void FollowPairingLinkAwaitingUnlock(AccountUnlocked unlocked)
	{
		// The field is cleared before the replay, so a replay that finds the account still locked
		// stores the link again instead of losing it.
		string link = _pairingLinkAwaitingUnlock;
		_pairingLinkAwaitingUnlock = null;
		if (link != null)
		{
			OnPairingLink(link);
		}
	}

	/// <summary>
	/// Dropping EncryptFVM removes the bound encrypt view.
	/// </summary>
	public void CloseEncryptForPopup(CloseDropDownMessage e)
	{
		EncryptFVM = null;
	}

	/// <summary>
	/// Clears the counts and shows the loading indicator; the IsLoadingVisible setter hides the OK
	/// mark and the hourglass.
	/// </summary>
	public void StartProgress(ProgressStarted startEvent)
	{
		ValueProgress = null;
		MaxProgress = null;
		ProgressText = _resourceManager.GetString("StartingProgress");
		IsLoadingVisible = true;
		IsProgressVisible = true;
	}

	/// <summary>
	/// The message's Name and Description carry the current and total counts as strings. For
	/// example "3" and "10" format into the encrypt or decrypt text with 3 and 10, chosen by
	/// IsRequired.
	/// </summary>
	public void UpdateProgress(LabeledFlag progressEvent)
	{
		IsHourglassVisible = true;
		ValueProgress = progressEvent.Name;
		MaxProgress = progressEvent.Description;
		if (progressEvent.IsRequired)
		{
			ProgressText = string.Format(_resourceManager.GetString("ProgressMassCrypt"), _valueProgress, _maxProgress);
		}
		else
		{
			ProgressText = string.Format(_resourceManager.GetString("ProgressMassDeCrypt"), _valueProgress, _maxProgress);
		}

		// Remembered so EndProgress words its final text the same way. It stays false, giving the
		// decrypt text, when no update arrived since start.
		progressCryptStatues = progressEvent.IsRequired;
	}

	private bool progressCryptStatues;

	/// <summary>
	/// The total shown is the last MaxProgress received from UpdateProgress.
	/// </summary>
	public void EndProgress(UserConnectionInfo events)
	{
		// This runs on the UI thread. When IsEnabled is false, the final text stays up for four
		// seconds before the progress panel hides.
		Dispatcher.UIThread.Post(async () =>
		{
			IsOkVisible = true;
			if (progressCryptStatues)
			{
				ProgressText = string.Format(_resourceManager.GetString("EndProgress"), _maxProgress);
			}
			else
			{
				ProgressText = string.Format(_resourceManager.GetString("EndDecryptProgress"), _maxProgress);
			}

			if (events.IsEnabled == false)
			{
				await Task.Delay(4000);
			}

			IsProgressVisible = false;
		});
	}

	/// <summary>
	/// The hourglass, loading and OK indicators are mutually exclusive: setting one true clears the
	/// other two, while setting one false changes only itself, so the setters do not recurse
	/// endlessly.
	/// </summary>
	private bool _isHourglassVisible;
	private bool _isLoadingVisible;

	public bool IsHourglassVisible
	{
		get => _isHourglassVisible;
		set
		{
			if (value == true)
			{
				IsLoadingVisible = false;
				IsOkVisible = false;
			}

			this.RaiseAndSetIfChanged(ref _isHourglassVisible, value);
		}
	}

	public string NavigationState
	{
		get => _navigationState;
		set => this.RaiseAndSetIfChanged(ref _navigationState, value);
	}

	bool IsContextFromResetPassword
	{
		get => _isContextFromResetPassword;
		set => this.RaiseAndSetIfChanged(ref _isContextFromResetPassword, value);
	}

	public EncryptForViewModel EncryptFVM
	{
		get => _encryptForViewModel;
		set => this.RaiseAndSetIfChanged(ref _encryptForViewModel, value);
	}

	public bool IsLostKeyPopupVisible
	{
		get => _isLostKeyPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isLostKeyPopupVisible, value);
	}

	public bool IsTwoDifferentKeysPopupVisible
	{
		get => _isTwoDifferentKeysPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isTwoDifferentKeysPopupVisible, value);
	}

	public bool IsRouterModalVisible
	{
		get => _isRouterModalVisible;
		set => this.RaiseAndSetIfChanged(ref _isRouterModalVisible, value);
	}

	public string NavPopUpString
	{
		get => _navPopUpString;
		set => this.RaiseAndSetIfChanged(ref _navPopUpString, value);
	}

	public string ErrorMessage
	{
		get => _ErrorMessage;
		set => this.RaiseAndSetIfChanged(ref _ErrorMessage, value);
	}

	/// <summary>
	/// Same exclusion rule as IsHourglassVisible: true hides the OK mark and the hourglass.
	/// </summary>
	public bool IsLoadingVisible
	{
		get => _isLoadingVisible;
		set
		{
			if (value == true)
			{
				IsOkVisible = false;
				IsHourglassVisible = false;
			}

			this.RaiseAndSetIfChanged(ref _isLoadingVisible, value);
		}
	}

	private bool _isOkVisible;

	/// <summary>
	/// Same exclusion rule: showing OK hides the loading indicator and the hourglass.
	/// </summary>
	public bool IsOkVisible
	{
		get => _isOkVisible;
		set
		{
			if (value == true)
			{
				IsLoadingVisible = false;
				IsHourglassVisible = false;
			}

			this.RaiseAndSetIfChanged(ref _isOkVisible, value);
		}
	}

	private string _valueProgress;

	public string ValueProgress
	{
		get => _valueProgress;
		set => this.RaiseAndSetIfChanged(ref _valueProgress, value);
	}

	private string _maxProgress;

	public string MaxProgress
	{
		get => _maxProgress;
		set => this.RaiseAndSetIfChanged(ref _maxProgress, value);
	}

	private string _progressText;

	public string ProgressText
	{
		get => _progressText;
		set => this.RaiseAndSetIfChanged(ref _progressText, value);
	}

	private bool _isProgressVisible;

	public bool IsProgressVisible
	{
		get => _isProgressVisible;
		set => this.RaiseAndSetIfChanged(ref _isProgressVisible, value);
	}

	/// <summary>
	/// A null name is stored as "", and the avatar letter is its uppercased first character, for
	/// example "alice" gives "A" and null gives "".
	/// </summary>
	public string HeaderText
	{
		get => _headerText;
		set
		{
			this.RaiseAndSetIfChanged(ref _headerText, value == null ? "" : value);
			FirstLetterName = _headerText.Length > 0 ? _headerText.Substring(0, 1).ToUpper() : "";
		}
	}

	public string FirstLetterName
	{
		get => _firstLetterName;
		set => this.RaiseAndSetIfChanged(ref _firstLetterName, value);
	}

	public bool IsOffline
	{
		get => _offlineMode;
		set => this.RaiseAndSetIfChanged(ref _offlineMode, value);
	}

	public bool IsSpinnerVisible
	{
		get => _isSpinnerVisible;
		set => this.RaiseAndSetIfChanged(ref _isSpinnerVisible, value);
	}

	/// <summary>
	/// Disabled while the registration runs, so two clicks cannot create two accounts.
	/// </summary>
	public bool IsRegisterEnabled
	{
		get => _isRegisterEnabled;
		set => this.RaiseAndSetIfChanged(ref _isRegisterEnabled, value);
	}

	public bool IsRegisterPopinVisible
	{
		get => _isRegisterPopinVisible;
		set => this.RaiseAndSetIfChanged(ref _isRegisterPopinVisible, value);
	}

	public bool IsPasswordPopupVisible
	{
		get => _isPasswordPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isPasswordPopupVisible, value);
	}


	public bool IsWelcomePagePopupVisible
	{
		get => _isWelcomePagePopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isWelcomePagePopupVisible, value);
	}

	public bool IsUserProfileLoading
	{
		get => _isUserProfileLoading;
		set => this.RaiseAndSetIfChanged(ref _isUserProfileLoading, value);
	}

	public bool IsSaveKeyPopupsVisible
	{
		get => _isSaveKeyPopupsVisible;
		set => this.RaiseAndSetIfChanged(ref _isSaveKeyPopupsVisible, value);
	}

	public bool IsKeyUpgradeProposalPopupVisible
	{
		get => _isKeyUpgradeProposalPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isKeyUpgradeProposalPopupVisible, value);
	}

	public bool IsKeyUpgradeResavePopupVisible
	{
		get => _isKeyUpgradeResavePopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isKeyUpgradeResavePopupVisible, value);
	}

	public bool IsKeyUpgradePasswordError
	{
		get => _isKeyUpgradePasswordError;
		set => this.RaiseAndSetIfChanged(ref _isKeyUpgradePasswordError, value);
	}

	public string KeyUpgradePasswordErrorText
	{
		get => _keyUpgradePasswordErrorText;
		set => this.RaiseAndSetIfChanged(ref _keyUpgradePasswordErrorText, value);
	}

	public IReadOnlyList<IKeyUpgrade> PendingKeyUpgrades
	{
		get => _pendingKeyUpgrades;
		set => this.RaiseAndSetIfChanged(ref _pendingKeyUpgrades, value);
	}

	public bool IsCertificationPopupVisible
	{
		get => _isCertificationPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isCertificationPopupVisible, value);
	}

	public bool IsTimeoutPopupVisible
	{
		get => _isTimeoutPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isTimeoutPopupVisible, value);
	}

	public bool IsDeletePopupVisible
	{
		get => _isDeletePopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isDeletePopupVisible, value);
	}

	public bool IsSelected
	{
		get => _isSelected;
		private set => this.RaiseAndSetIfChanged(ref _isSelected, value);
	}

	public bool IsConfirmPopupVisible
	{
		get => _isConfirmPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isConfirmPopupVisible, value);
	}

	public bool IsUpdateAvailableButtonVisible
	{
		get => _isUpdateAvailableButtonVisible;
		set => this.RaiseAndSetIfChanged(ref _isUpdateAvailableButtonVisible, value);
	}

	public bool IsUpdateReadyToInstall
	{
		get => _isUpdateReadyToInstall;
		set => this.RaiseAndSetIfChanged(ref _isUpdateReadyToInstall, value);
	}

	public bool IsUpdateConfirmPopupVisible
	{
		get => _isUpdateConfirmPopupVisible;
		set => this.RaiseAndSetIfChanged(ref _isUpdateConfirmPopupVisible, value);
	}

	public bool CheckboxPopup
	{
		get => _checkboxPopup;
		set => this.RaiseAndSetIfChanged(ref _checkboxPopup, value);
	}

	public string Password
	{
		get => _password;
		set => this.RaiseAndSetIfChanged(ref _password, value);
	}

	public string VerifPassword
	{
		get => _verifPassword;
		set => this.RaiseAndSetIfChanged(ref _verifPassword, value);
	}

	public string Name
	{
		get => _Name;
		set => this.RaiseAndSetIfChanged(ref _Name, value);
	}

	public string FirstName
	{
		get => _firstname;
		set => this.RaiseAndSetIfChanged(ref _firstname, value);
	}

	public string UserEmail
	{
		get => _userEmail;
		set => this.RaiseAndSetIfChanged(ref _userEmail, value);
	}

	/// <summary>
	/// The value "error" is a marker: it raises the phone error flag and leaves the stored number
	/// unchanged. Any other value clears the flag and is stored.
	/// </summary>
	public string PhoneNumber
	{
		get => _phoneNumber;
		set
		{
			if (value == "error")
			{
				ErrorPhoneNumber = true;
			}
			else
			{
				ErrorPhoneNumber = false;
				this.RaiseAndSetIfChanged(ref _phoneNumber, value);
			}
		}
	}

	public bool IsExpanded
	{
		get => _isExpanded;
		set => this.RaiseAndSetIfChanged(ref _isExpanded, value);
	}

	public bool IsHover
	{
		get => _isHover;
		set => this.RaiseAndSetIfChanged(ref _isHover, value);
	}

	public int MenuWidth
	{
		get => _menuWidth;
		set => this.RaiseAndSetIfChanged(ref _menuWidth, value);
	}

	public string SelectedButton
	{
		get => _SelectedButton;
		set => this.RaiseAndSetIfChanged(ref _SelectedButton, value);
	}

	public string CloudsButton
	{
		get => _cloudsButton;
		set => this.RaiseAndSetIfChanged(ref _cloudsButton, value);
	}

	public string SettingsButton
	{
		get => _settingsButton;
		set => this.RaiseAndSetIfChanged(ref _settingsButton, value);
	}

	public string ContactsButton
	{
		get => _contactsButton;
		set => this.RaiseAndSetIfChanged(ref _contactsButton, value);
	}

	public bool ErrorPassword
	{
		get => _ErrorPassword;
		set => this.RaiseAndSetIfChanged(ref _ErrorPassword, value);
	}

	public bool CGUAccepted
	{
		get => _CGUAccepted;
		set => this.RaiseAndSetIfChanged(ref _CGUAccepted, value);
	}

	public bool IsPasswordEnabled
	{
		get => _isPasswordEnabled;
		set => this.RaiseAndSetIfChanged(ref _isPasswordEnabled, value);
	}

	public bool ErrorEmailEmpty
	{
		get => _ErrorEmailEmpty;
		set => this.RaiseAndSetIfChanged(ref _ErrorEmailEmpty, value);
	}

	public bool ErrorSecondaryEmailEmpty
	{
		get => _ErrorSecondaryEmailEmpty;
		set => this.RaiseAndSetIfChanged(ref _ErrorSecondaryEmailEmpty, value);
	}

	public string ConfirmEmail
	{
		get => _confirmEmail;
		set => this.RaiseAndSetIfChanged(ref _confirmEmail, value);
	}

	public bool ErrorPasswordEmpty
	{
		get => _ErrorPasswordEmpty;
		set => this.RaiseAndSetIfChanged(ref _ErrorPasswordEmpty, value);
	}

	public bool ErrorPasswordEmptyVerify
	{
		get => _ErrorPasswordEmptyVerify;
		set => this.RaiseAndSetIfChanged(ref _ErrorPasswordEmptyVerify, value);
	}

	public bool ErrorNameEmpty
	{
		get => _ErrorNameEmpty;
		set => this.RaiseAndSetIfChanged(ref _ErrorNameEmpty, value);
	}

	public bool ErrorPhoneNumber
	{
		get => _ErrorPhoneNumber;
		set => this.RaiseAndSetIfChanged(ref _ErrorPhoneNumber, value);
	}

	public bool ErrorMail
	{
		get => _ErrorMail;
		set => this.RaiseAndSetIfChanged(ref _ErrorMail, value);
	}

	/// <summary>
	/// Prestocking of last state of the selsavia screen
	/// </summary>
	public string LastStatePopupNav
	{
		get => _lastStatePopUpNav;
		set => this.RaiseAndSetIfChanged(ref _lastStatePopUpNav, value);
	}

	public bool IsConnectionHelpVisible
	{
		get => _isConnectionHelpVisible;
		set => this.RaiseAndSetIfChanged(ref _isConnectionHelpVisible, value);
	}

	/// <summary>
	/// Show the confirmation popup before installing the update.
	/// </summary>
	public void ShowUpdatePopup()
	{
		IsUpdateConfirmPopupVisible = true;
	}

	/// <summary>
	/// Close the update confirmation popup without doing anything.
	/// </summary>
	public void DismissUpdatePopup()
	{
		IsUpdateConfirmPopupVisible = false;
	}

	/// <summary>
	/// User confirmed the update. If the file is already downloaded, restart immediately.
	/// Otherwise mark that we should restart as soon as the download completes.
	/// </summary>
	public void ConfirmUpdate()
	{
		IsUpdateConfirmPopupVisible = false;
		if (IsUpdateReadyToInstall)
		{
			((App2)Application.Current).RestartForUpdate();
		}
		else
		{
			_userConfirmedUpdate = true;
		}
	}

	/// <summary>
	/// A row must be selected in the grid for the selection-dependent controls to enable.
	/// </summary>
	public void SetIsSelected(DataGrid datagrid)
	{
		IsSelected = datagrid.SelectedItems.Count > 0;
	}

	/// <summary>
	/// The dropdown close message carries true only when switching to CLOUDS, and both the page and
	/// the highlighted button take the same name.
	/// </summary>
	public void SetComponent(string component)
	{
		_eventAggregatorService.Publish(new CloseDropDownMessage(component == CLOUDS));
		NavigationState = component;
		SelectedButton = component;
	}

	/// <summary>
	/// Besides switching the page, asks the application to show its main page.
	/// </summary>
	public void SetComponentUserArray()
	{
		SetComponent(USER_ARRAY);
		((App2)Application.Current).GoToMainPage();
	}

	public void SetComponentClouds()
	{
		SetComponent(CLOUDS);
	}

	public void SetComponentSettings()
	{
		SetComponent(SETTINGS);
	}

	public void SetComponentContacts()
	{
		SetComponent(CONTACTS);
	}

	public void SetComponentReadFile()
	{
		SetComponent(READFILES);
	}

	/// <summary>
	/// Changes only the page, without SelectedButton or the dropdown message that SetComponent
	/// sends.
	/// </summary>
	public void SwitchComponentToAddAccount()
	{
		NavigationState = CLOUDS;
	}

	/// <summary>
	/// Takes the view model built by the publisher and launches it.
	/// </summary>
	public void CreateEncryptViewModel(EncryptViewModelCreateEvent e)
	{
		EncryptFVM = e.GetEncryptForViewModel();
		EncryptFVM.launch();
	}

	public void ImportAccount()
	{
		_eventAggregatorService.Publish(new AccountImportRequested());
	}

	/// <summary>
	/// Exactly one follow-up popup shows: the password popup for a loaded profile, or the lost-key
	/// popup when loading gave null.
	/// </summary>
	private async Task InitializeUserProfileAsync()
	{
		UserProfile userProfile = await LoadUserProfileOrNullAsync();

		IsUserProfileLoading = false;
		IsPasswordPopupVisible = userProfile != null;
		IsLostKeyPopupVisible = userProfile == null;
	}

	/// <summary>
	/// Any load exception is logged and becomes null, which InitializeUserProfileAsync reads as a
	/// lost key.
	/// </summary>
	private async Task<UserProfile> LoadUserProfileOrNullAsync()
	{
		try
		{
			return await _userConnectionModelManager.LoadProfile();
		}
		catch (Exception ex)
		{
			_logger.LogError("Error loading user profile: " + ex.ToString());
			return null;
		}
	}


	/// <summary>
	/// After an import the wizard is closed and reset, and the password popup asks for the imported
	/// account's password.
	/// </summary>
	public void SwitchPopInAfterImport()
	{
		IsPasswordPopupVisible = true;
		IsRegisterPopinVisible = false;
		NavPopUpString = "";
		IsSaveKeyPopupsVisible = false;
	}

	public void BridgeImport()
	{
		_eventAggregatorService.Publish(new StorageOptions());
	}

	public void OnHyperlinkClick(object sender, PointerReleasedEventArgs e)
	{
	}

	/// <summary>
	/// All error flags are computed first so every problem shows at once; the first set flag then
	/// stops. ErrorMail is not recomputed here and keeps the value set elsewhere. A phone error
	/// blocks only when a non-blank number was typed.
	/// </summary>
	public async Task Register()
	{
		ErrorNameEmpty = String.IsNullOrWhiteSpace(Name);
		ErrorPasswordEmpty = String.IsNullOrEmpty(Password);
		ErrorPasswordEmptyVerify = String.IsNullOrEmpty(VerifPassword);
		ErrorPassword = (string.IsNullOrEmpty(Password) == false && string.IsNullOrEmpty(VerifPassword) == false && Password != VerifPassword);

		if (UserEmail == null || UserEmail.Length == 0)
		{
			ErrorEmailEmpty = true;
			ErrorMail = false;
		}
		else
		{
			ErrorEmailEmpty = false;
		}

		if (ErrorPassword)
		{
			return;
		}

		if (ErrorEmailEmpty)
		{
			return;
		}

		if (ErrorNameEmpty)
		{
			return;
		}

		if (ErrorPasswordEmptyVerify)
		{
			return;
		}

		if (ErrorPasswordEmpty)
		{
			return;
		}

		if (ErrorMail)
		{
			return;
		}

		if (PhoneNumber?.Trim() is { Length: > 0 } && ErrorPhoneNumber)
		{
			return;
		}

		// Disabled until the finally block, so a second click cannot start another registration
		// while keys are generated.
		IsRegisterEnabled = false;
		// Trimmed, for example " pw " becomes "pw"; SetUserPassword trims the same way, so the
		// same typed text unlocks later.
		string password = _password.Trim();
		try
		{
			(var user_profile, var uncrypted) = await Task.Run(() =>
			{
				var crypt_tool = _cryptToolProvider.PostQuantumAgility;
				var encrypted_kp = crypt_tool.RsaSingletonRecoveryGeneratorFromPassword(password, RsaKeyType.Standard);
				var uncrypted_kp = crypt_tool.ExportPublicForBackup(RsaKeyType.Standard);
				var signKeyPair = crypt_tool.RsaSingletonRecoveryGeneratorFromPassword(password,
					RsaKeyType.Alternate);

				string kem_kp = null;
				if (crypt_tool.IsMlKemSupported())
				{
					crypt_tool.MlKemSingletonGenerator();
					kem_kp = crypt_tool.ExportKemForBackup(password);
				}

				var user_profile = new UserProfile()
				{
					Email = UserEmail,
					Name = Name,
					PhoneNumber = PhoneNumber,
					KeyPair = encrypted_kp,
					KemKeyPair = kem_kp,
					SigKeyPair = signKeyPair,
					Id = Guid.NewGuid(),
					DeviceId = Guid.NewGuid()
				};
				_userConnectionModelManager.SaveProfile(user_profile);

				return (user_profile, uncrypted_kp);
			});

			_uncryptedKeyPair = uncrypted;
			HeaderText = user_profile.Name;

			_eventAggregatorService.Publish(new AccountDataChanged());
			// AccountUnlocked also replays any pairing link kept while the account was locked.
			_eventAggregatorService.Publish(new AccountUnlocked());
			ConnectionChecker.EnsureStarted();

			IsRegisterPopinVisible = false;
			ErrorPassword = false;

			IsSaveKeyPopupsVisible = true;

			// Moves the save-key wizard one page past its current NavPopUp entry.
			Moove(1);
		}
		finally
		{
			IsRegisterEnabled = true;
		}
	}


	/// <summary>
	/// Opens the wizard at NavPopUp[7] in reset context, so the next Moove closes it and returns to
	/// the password popup.
	/// </summary>
	public void RedirectToRestoreAccount()
	{
		IsPasswordPopupVisible = false;
		IsSaveKeyPopupsVisible = true;
		NavPopUpString = NavPopUp[7];
		IsContextFromResetPassword = true;
	}

	/// <summary>
	/// Unlocks the saved profile with the typed password. A wrong password fails decryption with
	/// InvalidCipherTextException, and a missing profile throws InvalidOperationException to reach
	/// the lost-key popup.
	/// </summary>
	public async Task SetUserPassword()
	{
		if (Password == null || string.IsNullOrWhiteSpace(Password))
		{
			ErrorPassword = true;
			return;
		}
		IsPasswordEnabled = false;
		string password = Password.Trim();
		try
		{
			UserProfile user_profile = null;
			// The profile is read inside the background task and captured here for the UI steps
			// that follow.
			await Task.Run(() =>
			{
				user_profile = _userConnectionModelManager.GetProfile();
				if (user_profile == null)
				{
					// Safety net: do not dereference if profile was not loaded
					throw new InvalidOperationException("User profile could not be loaded.");
				}

				var crypt_tool = _cryptToolProvider.PostQuantumAgility;
				// The standard key must decrypt. The signing and KEM pairs load only when the
				// profile has them, and the KEM pair is skipped with a warning where ML-KEM is
				// unsupported.
				crypt_tool.RsaSingletonRecoveryGeneratorFromPassword(user_profile.KeyPair, password,
					RsaKeyType.Standard);
				if (user_profile.SigKeyPair != null)
				{
					crypt_tool.RsaSingletonRecoveryGeneratorFromPassword(user_profile.SigKeyPair, password,
						RsaKeyType.Alternate);
				}

				if (user_profile.KemKeyPair != null)
				{
					if (crypt_tool.IsMlKemSupported())
					{
						crypt_tool.MlKemSingletonFromPassword(user_profile.KemKeyPair, password);
					}
					else
					{
						_logger.LogWarning("Profile has a post-quantum key but ML-KEM is unavailable on this platform; continuing with RSA only.");
					}
				}
			});


			_eventAggregatorService.Publish(new AccountDataChanged());
			_eventAggregatorService.Publish(new AccountUnlocked());
			IsPasswordPopupVisible = false;
			HeaderText = user_profile.Name;
			UserEmail = user_profile.Email;

			// Only switches to offline here; going back online is left to OnlineOrOfflineAction.
			if (ConnectionChecker.IsOnline == false)
			{
				IsOffline = !ConnectionChecker.IsOnline;
			}
			ErrorPassword = false;
			// Order matters: the certificate is checked and key upgrades are proposed before
			// Password is cleared, so the upgrade popup has to collect the password again.
			await CertificateCheck();
			ProposeKeyUpgrades(user_profile);
			Password = "";
			InitInactivityCheck();
		}
		catch (InvalidCipherTextException ex)
		{
			_logger.LogError("Password error : " + ex.ToString());
			// The error shows three seconds after a wrong password, and the button stays disabled
			// for that wait because finally runs only after it.
			await Task.Delay(3000);
			ErrorPassword = true;
		}
		catch (InvalidOperationException ex)
		{
			_logger.LogError("Profile load error: " + ex.ToString());
			IsPasswordPopupVisible = false;
			IsLostKeyPopupVisible = true;
		}
		finally
		{
			IsPasswordEnabled = true;
		}
	}

	/// <summary>
	/// A missing certificate or one that does not match the current key and email is removed and
	/// AccountNotVerified is announced; a valid one is left untouched.
	/// </summary>
	private async Task CertificateCheck()
	{
		var user_profile = _userConnectionModelManager.GetProfile();
		AsymmetricCipherKeyPair asymmetricCipherKeyPair = _cryptToolProvider.PostQuantumAgility.ToRsaKeyPair();

		// We delete a certificat present on the machine if he is incorrect (ussuly te wrong user, wrong key...)
		if (user_profile.Certificat == null || CertificateHelper.IsCertificateValidFor(user_profile.Certificat, asymmetricCipherKeyPair.Public, UserEmail) == false)
		{
			await Task.Run(() => _accountManager.SetCertificate(null));
			_eventAggregatorService.Publish(new LocalizedText(_resourceManager.GetString("AccountNotVerified"), null, "AccountNotVerified"));
		}
	}

	/// <summary>
	/// Generates every pending upgrade in the background, saves the profile once, clears Password,
	/// then completes each upgrade in order and joins their messages. For example "A" and "B"
	/// become "A", a blank line and "B" in the success popup.
	/// </summary>
	private async Task PerformKeyUpgrades()
	{
		if (string.IsNullOrEmpty(Password))
		{
			_logger.LogWarning("Key upgrade requested but no password available.");
			return;
		}

		// Snapshot of the list, so a later proposal does not change this run.
		var upgrades = PendingKeyUpgrades;
		try
		{
			IsSpinnerVisible = true;
			var password = Password.Trim();
			var currentProfile = _userConnectionModelManager.GetProfile();
			await Task.Run(() => GenerateKeys(upgrades, currentProfile, password));

			_userConnectionModelManager.SaveProfile(currentProfile);
			_eventAggregatorService.Publish(new AccountDataChanged());
			Password = "";
			var messages = new List<string>();
			foreach (var upgrade in upgrades)
			{
				messages.Add(await upgrade.Complete(currentProfile));
			}

			if (await _userConnectionModelManager.CheckSession() == false)
			{
				_logger.LogWarning("Contact card not sent again after the key upgrades");
			}

			var successMessage = string.Join(Environment.NewLine + Environment.NewLine, messages);
			IsSpinnerVisible = false;
			Dispatcher.UIThread.Post(() =>
			{
				Navigate<ModalSuccessViewModel>(vm =>
				{
					vm.ModalSuccessTitle = _resourceManager.GetString("KeyUpgradeSuccessTitle");
					vm.ModalSuccessMessage = successMessage;
					// After the success popup closes, a certified profile is offered the backup
					// resave.
					vm.OnClose = () =>
					{
						IsContextFromResetPassword = false;
						if (currentProfile.HasCertificate())
						{
							IsKeyUpgradeResavePopupVisible = true;
						}
					};
				});
			});
		}
		catch (PostQuantumUnsupportedException ex)
		{
			_logger.LogWarning("KEM migration attempted on a platform without ML-KEM support: " + ex.Message);
			IsSpinnerVisible = false;
			_eventAggregatorService.Publish(new LocalizedNotice(GetPostQuantumUnsupportedMessage()));
		}
		catch (Exception ex)
		{
			_logger.LogError("Key upgrade failed: " + ex.ToString());
			IsSpinnerVisible = false;
			_eventAggregatorService.Publish(new LocalizedNotice(_resourceManager.GetString("ErrorMessage")));
		}
	}

	/// <summary>
	/// Upgrades run in list order on the same profile object; an exception stops the rest and
	/// escapes before the profile is saved.
	/// </summary>
	private static void GenerateKeys(IReadOnlyList<IKeyUpgrade> upgrades, UserProfile profile, string password)
	{
		foreach (var upgrade in upgrades)
		{
			upgrade.Generate(profile, password);
		}
	}

	/// <summary>
	/// Handles a request to migrate to post-quantum keys.
	/// </summary>
	private void OnKemMigrationRequested(KemMigrationRequested request)
	{
		if (_cryptToolProvider.PostQuantumAgility.IsMlKemSupported() == false)
		{
			_eventAggregatorService.Publish(new LocalizedNotice(GetPostQuantumUnsupportedMessage()));
			return;
		}

		ProposeKeyUpgrades(_userConnectionModelManager.GetProfile());
	}

	/// <summary>
	/// Collects the key upgrades the profile needs and proposes them together;
	/// without any of them, the popup stays closed.
	/// </summary>
	private void ProposeKeyUpgrades(UserProfile profile)
	{
		var needed = new List<IKeyUpgrade>();
		foreach (var upgrade in _keyUpgrades)
		{
			if (upgrade.IsNeeded(profile))
			{
				needed.Add(upgrade);
			}
		}

		// With nothing needed, the pending list and the popup keep their previous values.
		if (needed.Count == 0)
		{
			return;
		}

		PendingKeyUpgrades = needed;
		ClearKeyUpgradePasswordError();
		IsKeyUpgradeProposalPopupVisible = true;
	}

	/// <summary>
	/// Linux gets its own wording; every other platform shares one text.
	/// </summary>
	private string GetPostQuantumUnsupportedMessage()
	{
		bool onLinux = System.Runtime.InteropServices.RuntimeInformation
			.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);
		return _resourceManager.GetString(onLinux ? "KemNotSupportedOnLinux" : "KemNotSupportedOnPlatform");
	}

	/// <summary>
	/// Checks the typed password by decrypting the standard RSA key, which also reloads it into the
	/// crypt tool. Only on success does the popup close and the upgrades start.
	/// </summary>
	public void StartKeyUpgradeNow()
	{
		if (string.IsNullOrEmpty(Password))
		{
			SetKeyUpgradePasswordError(_resourceManager.GetString("KeyUpgradePasswordRequired"));
			return;
		}

		var user_profile = _userConnectionModelManager.GetProfile();
		try
		{
			_cryptToolProvider.PostQuantumAgility.RsaSingletonRecoveryGeneratorFromPassword(
				user_profile.KeyPair, Password.Trim(), RsaKeyType.Standard);
		}
		catch (InvalidCipherTextException)
		{
			SetKeyUpgradePasswordError(_resourceManager.GetString("WrongPassword"));
			return;
		}

		ClearKeyUpgradePasswordError();
		IsKeyUpgradeProposalPopupVisible = false;
		PerformKeyUpgrades();
	}

	/// <summary>
	/// Clears the typed password so it does not stay in memory after the popup closes.
	/// </summary>
	public void PostponeKeyUpgrade()
	{
		ClearKeyUpgradePasswordError();
		Password = "";
		IsKeyUpgradeProposalPopupVisible = false;
	}

	private void SetKeyUpgradePasswordError(string message)
	{
		IsKeyUpgradePasswordError = true;
		KeyUpgradePasswordErrorText = message;
	}

	private void ClearKeyUpgradePasswordError()
	{
		IsKeyUpgradePasswordError = false;
		KeyUpgradePasswordErrorText = null;
	}

	/// <summary>
	/// Passed as OnClose of the verified-certificate popup.
	/// </summary>
	private void ProposeBackupUpdate()
	{
		IsKeyUpgradeResavePopupVisible = true;
	}

	/// <summary>
	/// Jumps the wizard straight to the save presentation page, remembering the page it came from.
	/// </summary>
	public void ConfirmKeyUpgradeResave()
	{
		IsKeyUpgradeResavePopupVisible = false;
		LastStatePopupNav = NavPopUpString;
		NavPopUpString = "PresentationSauvegarde";
		IsSaveKeyPopupsVisible = true;
	}

	public void DismissKeyUpgradeResave()
	{
		IsKeyUpgradeResavePopupVisible = false;
	}

	/// <summary>
	/// Records the current page before the request so MooveAfterError knows where it came from.
	/// Success steps the wizard forward one page; failure steps it forward three to the error page,
	/// sets the HTTP error text and hides the wizard.
	/// </summary>
	public async Task SaveKey()
	{
		LastStatePopupNav = NavPopUpString;
		IsSpinnerVisible = true;
		var user_profile = BuildLormetoBackupUser();

		var response = await _requestor.SaveKeyPostAsync(user_profile.UserProfile.Email,
			JsonSerializer.Serialize(user_profile), _authenticator);
		if (response.IsSuccessStatusCode)
		{
			Moove(1);
			IsSpinnerVisible = false;
			InitInactivityCheck();
		}
		else
		{
			_logger.LogError("Error saving keys to golden to url");
			Moove(3);
			ErrorMessage = _httpErrorMessageProvider.GetMessage(response.StatusCode);
			IsSaveKeyPopupsVisible = false;
			IsSpinnerVisible = false;
		}
	}

	/// <summary>
	/// Builds the copy of the profile sent for the server backup: the public RSA key, the signing
	/// public key when it exists, and the post-quantum key pair when the client has one.
	/// </summary>
	private EncryptUser BuildLormetoBackupUser()
	{
		UserProfile user_profile = _userConnectionModelManager.GetProfile();
		var rsaPublicKey = GetUnencryptedKeyPairForBackup();
		var crypt_tool = _cryptToolProvider.PostQuantumAgility;
		string kemKeyPair = crypt_tool.HasMlKemKeyPair() ? crypt_tool.ExportKemForBackup() : null;
		string sigPublicKey = crypt_tool.GetRsaKeyPair(RsaKeyType.Alternate) != null
			? crypt_tool.ExportPublicForBackup(RsaKeyType.Alternate)
			: null;

		return new EncryptUser
		{
			UserProfile = new UserProfile
			{
				Email = user_profile.Email,
				Name = user_profile.Name,
				PhoneNumber = user_profile.PhoneNumber,
				KeyPair = rsaPublicKey,
				KemKeyPair = kemKeyPair,
				SigKeyPair = sigPublicKey,
				Id = user_profile.Id,
				DeviceId = user_profile.DeviceId,
				Certificat = user_profile.Certificat
			}
		};
	}

	/// <summary>
	/// Returns the public RSA key kept at registration, or exports it from the unlocked keys.
	/// </summary>
	private string GetUnencryptedKeyPairForBackup()
	{
		// A null, empty or whitespace value falls through to a fresh export from the unlocked
		// keys.
		if (string.IsNullOrWhiteSpace(_uncryptedKeyPair) == false)
		{
			return _uncryptedKeyPair;
		}

		// Public portion only: never export the private RSA key on this path.
		return _cryptToolProvider.PostQuantumAgility.ExportPublicForBackup(RsaKeyType.Standard);
	}

	/// <summary>
	/// Leaves reset context so Moove steps through the wizard normally instead of jumping back to
	/// the password popup.
	/// </summary>
	private void OpenSaveAccountOnLormetoPopup(SaveAccountOnLormetoRequested saveAccountOnLormetoEvent)
	{
		IsContextFromResetPassword = false;
		LastStatePopupNav = NavPopUpString;
		NavPopUpString = "PresentationSauvegarde";
		IsSaveKeyPopupsVisible = true;
	}

	/// <summary>
	/// An inactivity logout shows the timeout popup, and any other logout shows the password popup.
	/// Reset clears the unlocked keys, so the account must be unlocked again.
	/// </summary>
	public void Disconnect(CacheResetMessage disconnectEvent)
	{
		HeaderText = "";
		Password = "";
		SetComponent(CLOUDS);
		IsPasswordPopupVisible = !disconnectEvent.IsInactive;
		IsTimeoutPopupVisible = disconnectEvent.IsInactive;
		_cryptToolProvider.PostQuantumAgility.Reset();
	}

	/// <summary>
	/// Moves from the timeout popup to the password prompt.
	/// </summary>
	public void Reconnect()
	{
		IsPasswordPopupVisible = true;
		IsTimeoutPopupVisible = false;
	}

	/// <summary>
	/// The hide setting is written only when the box is ticked; leaving it unticked keeps the
	/// stored value.
	/// </summary>
	public void ConfirmMinimzedPopup()
	{
		IsConfirmPopupVisible = false;
		if (CheckboxPopup)
		{
			_settings.SetHideMinimizeMessage(CheckboxPopup);
		}

		((App2)Application.Current).HideMainWindow();
	}

	/// <summary>
	/// Routes an AlertViewModel, which the router subscription does not count as a modal.
	/// </summary>
	private void ManageError(LocalizedText error)
	{
		Dispatcher.UIThread.Post(() =>
		{
			Navigate<AlertViewModel>(vm =>
			{
				vm.Error = error;
			});

			_logger.LogDebug("Manage error");
		});
	}

	private void ManageModalError(LocalizedNotice modalErrorEvent)
	{
		Dispatcher.UIThread.Post(() =>
		{
			Navigate<ModalErrorViewModel>(vm =>
			{
				vm.ModalAlertError = modalErrorEvent.Message;
			});
		});
	}

	private void ManageModalSuccess(TextHolder modalSuccessEvent)
	{
		Dispatcher.UIThread.Post(() =>
		{
			Navigate<ModalSuccessViewModel>(vm =>
			{
				vm.ModalSuccessMessage = modalSuccessEvent.Value;
			});
		});
	}

	/// <summary>
	/// Registers a tunnel-phase pointer handler on every TopLevel that also sees already handled
	/// events, so clicks anywhere count as activity. Clicks are ignored while the password or
	/// timeout popup is up.
	/// </summary>
	private void InitInactivityCheck()
	{
		InputElement.PointerPressedEvent.AddClassHandler<TopLevel>((sender, e) =>
		{
			if (IsPasswordPopupVisible || IsTimeoutPopupVisible)
			{
				return;
			}
			_timeoutService.ActivityHandler(sender, e);
		}, RoutingStrategies.Tunnel, true);
		_timeoutService.StopActivityHandler();
	}

	/// <summary>
	/// Toggles the side menu between 70 and 180 pixels wide and tells subscribers the new state.
	/// </summary>
	public void changeExpanded()
	{
		IsExpanded = !IsExpanded;

		if (IsExpanded)
		{
			MenuWidth = 180;
		}
		else
		{
			MenuWidth = 70;
		}

		_eventAggregatorService.Publish(new FlagWrapper(IsExpanded));
	}

	public void changeImgSrc()
	{
		IsHover = !IsHover;
	}

	/// <summary>
	/// Full sync while offline switches to online, and Incremental while online switches to
	/// offline; any other combination changes nothing. The flag is set on the UI thread, but the
	/// notice is published at once.
	/// </summary>
	public void OnlineOrOfflineAction(ItemHolder a)
	{
		if (IsOffline && a.Item == SyncMode.Full)
		{
			Dispatcher.UIThread.Post(() => { IsOffline = false; });
			_eventAggregatorService.Publish(new LocalizedText("Online", null, "Online"));
		}

		if (IsOffline == false && a.Item == SyncMode.Incremental)
		{
			Dispatcher.UIThread.Post(() => { IsOffline = true; });
			_eventAggregatorService.Publish(new LocalizedText("Offline", null, "Offline"));
		}
	}


	/// <summary>
	/// Closes the wizard, then checks the certificate and starts tracking activity.
	/// </summary>
	public async Task GoToMainPage()
	{
		IsSaveKeyPopupsVisible = false;
		await CertificateCheck();
		InitInactivityCheck();
	}


	/// <summary>
	/// The offset is parsed from the argument's text, so 1 or "1" both work. Example: current index
	/// 2 with offset 1 gives index 3, and the wizard is shown because 3 is above 1. A page not in
	/// NavPopUp has index -1, so offset 1 lands on index 0. The wizard is never hidden here.
	/// </summary>
	public void Moove(object i)
	{
		if (IsContextFromResetPassword == true)
		{
			NavPopUpString = "";
			IsPasswordPopupVisible = true;
			IsSaveKeyPopupsVisible = false;
			return;
		}

		int index = Array.IndexOf(NavPopUp, _navPopUpString);
		int newIndex = index + int.Parse(i.ToString());
		NavPopUpString = NavPopUp[newIndex];

		if ((index + int.Parse(i.ToString())) > 1)
		{
			IsSaveKeyPopupsVisible = true;
		}
	}

	/// <summary>
	/// Undoes the step made by the failed request. SaveKey failed with +3 from the save page, so -3
	/// returns there. A failed recovery request moved -2, so +2 returns to its page.
	/// </summary>
	public void MooveAfterError()
	{
		IsSaveKeyPopupsVisible = true;

		if (LastStatePopupNav == "PresentationSauvegarde") // transactional popup key saving
		{
			Moove(-3);
		}
		else
		{
			Moove(2);
		}
	}

	public void ExportMyAccount()
	{
		_eventAggregatorService.Publish(new AccountExportRequested());
	}

	/// <summary>
	/// Needs a non-empty email with no mail error. Success steps forward. In reset context a
	/// failure closes the wizard and shows the lost-key popup; otherwise it steps back two pages
	/// with the HTTP error text.
	/// </summary>
	public async Task SendEmailRecoverAccount()
	{
		ErrorEmailEmpty = String.IsNullOrEmpty(UserEmail);
		if (ErrorEmailEmpty || ErrorMail)
		{
			if (ErrorEmailEmpty == true)
			{
				ErrorMail = false;
			}

			return;
		}

		LastStatePopupNav = NavPopUpString;
		IsSpinnerVisible = true;
		HttpResponseMessage response = new HttpResponseMessage();
		response = await _requestor.SendRequestRecoverAccount(UserEmail);
		if (response.IsSuccessStatusCode)
		{
			Moove(1);
			IsSpinnerVisible = false;
		}
		else if (IsContextFromResetPassword)
		{
			IsSaveKeyPopupsVisible = false;
			IsSpinnerVisible = false;
			NavPopUpString = "";
			IsLostKeyPopupVisible = true;
		}
		else
		{
			Moove(-2);
			ErrorMessage = _httpErrorMessageProvider.GetMessage(response.StatusCode);
			IsSpinnerVisible = false;
		}
	}

	public void DisplayConnectionHelp()
	{
		IsConnectionHelpVisible = !IsConnectionHelpVisible;
	}

	private void OpenInBrowser(string url)
	{
		new BrowserLauncher().OpenBrowserOnUrl(url, null);
	}

	public async Task OnMoreClicked()
	{
		var desiredLink = await _secureSettingsProvider.GetSettingOrDefaultAsync("LormetoWebSiteHome", "https://lormeto.example/");
		OpenInBrowser(desiredLink);
	}

	public async Task OnCGULinkClicked()
	{
		var desiredLink = await _secureSettingsProvider.GetSettingOrDefaultAsync("CGUUrl", "https://lormeto.example/pages/cgu.php");
		OpenInBrowser(desiredLink);
	}

	/// <summary>
	/// Sets the new password on the imported account, saves it and closes the wizard.
	/// SetUserPassword then unlocks with the same Password, so it must not be cleared before that
	/// call. _resetUserProfile must already hold the account.
	/// </summary>
	public async Task ResetPassword()
	{
		ErrorNameEmpty = String.IsNullOrEmpty(Name);
		ErrorPasswordEmpty = String.IsNullOrEmpty(Password);
		ErrorPasswordEmptyVerify = String.IsNullOrEmpty(VerifPassword);
		ErrorPassword = (string.IsNullOrEmpty(Password) == false && string.IsNullOrEmpty(VerifPassword) == false &&
			Password != VerifPassword);

		if (ErrorPassword)
		{
			return;
		}

		if (ErrorPasswordEmptyVerify)
		{
			return;
		}

		if (ErrorPasswordEmpty)
		{
			return;
		}

		_accountManager.ChangePassword(_resetUserProfile.UserProfile, null, _password);
		_userConnectionModelManager.SaveProfile(_resetUserProfile.UserProfile);
		IsSaveKeyPopupsVisible = false;
		NavPopUpString = "";
		await SetUserPassword();
	}

	public async Task ImportAccountWithoutPassWord()
	{
		await _fileDialogService.PickFilesAsync(OnFileDialogResult, _window, LocalizedStrings.BlobImportFilter(), "cydp", false);
	}

	/// <summary>
	/// Only the first selected path is read, and the picker is opened without multi-select.
	/// </summary>
	private void OnFileDialogResult(string[] filePaths)
	{
		using (var reader = new StreamReader(filePaths[0]))
		{
			string file = reader.ReadToEnd();
			_resetUserProfile = _accountManager.CheckUserKeys(_accountManager.DeserializeUser(file));
		}
	}

	/// <summary>
	/// Keeps the account whose keys differ and swaps the wizard for the two-keys popup.
	/// </summary>
	private void OnTwoDifferentKeyEventCatch(CryptoUserHolder e)
	{
		_resetUserProfile = e.User;
		IsSaveKeyPopupsVisible = false;
		IsTwoDifferentKeysPopupVisible = true;
	}

	/// <summary>
	/// Replaces the pending account with the version ApplyUserKeys returns.
	/// </summary>
	public void ImportAccountWithDifferentKey()
	{
		_resetUserProfile = _accountManager.ApplyUserKeys(_resetUserProfile);
		IsTwoDifferentKeysPopupVisible = false;
	}

	public void CloseTwoKeyPopup()
	{
		IsTwoDifferentKeysPopupVisible = false;
		IsSaveKeyPopupsVisible = true;
	}

	/// <summary>
	/// Opens the wizard at NavPopUp[6] in reset context, so the end of the flow returns to the
	/// password popup.
	/// </summary>
	public void GoToRecoverAccount()
	{
		IsLostKeyPopupVisible = false;
		NavPopUpString = NavPopUp[6];
		IsSaveKeyPopupsVisible = true;
		IsContextFromResetPassword = true;
	}

	public void QuitLostKeyPopup()
	{
		IsLostKeyPopupVisible = false;
		IsPasswordPopupVisible = true;
	}

	/// <summary>
	/// Keeps the account to reset and shows the reset-password page in place of the password popup.
	/// </summary>
	private void OnResetPasswordEventCatch(EncryptedUserHolder e)
	{
		IsPasswordPopupVisible = false;
		_resetUserProfile = e.User;
		_logger.LogInformation("Reset password event");
		NavPopUpString = "ResetPasswordPopup";
	}

	/// <summary>
	/// Crée le popup permettant à un user de certifier son compte
	/// </summary>
	public void ShowCertificationPopup()
	{
		IsCertificationPopupVisible = true;
	}

	/// <summary>
	/// Push the popup of the current code state, and put the main window as parent
	/// </summary>
	public void Navigate<T>(Action<T> complement = null) where T : RoutableViewModelBase
	{
		var popup = _viewModelFactory.Create<T>();
		popup.SELSAVIAScreen = this;
		((ReactiveCommand<IRoutableViewModel, IRoutableViewModel>)Router.NavigateAndReset)
			.Execute(popup);
		complement?.Invoke(popup);
	}

	public void Clear()
	{
		Router.NavigationStack.Clear();
	}

	/// <summary>
	/// Runs one platform link through its popups: the platform trust popup when the platform
	/// is not pinned on this device, then the key pairing code.
	/// </summary>
	private sealed class PairingPopups
	{
		private readonly MainWindowViewModel _owner;
		private readonly PairingLink _link;

		public PairingPopups(MainWindowViewModel owner, PairingLink link)
		{
			_owner = owner;
			_link = link;
		}

		/// <summary>On the UI thread, where navigation is allowed.</summary>
		public void ShowPlatformTrust()
		{
			_owner.Navigate<PlatformTrustPopupViewModel>(PreparePlatformTrust);
		}

		/// <summary>
		/// Goes straight to the key pairing handshake.
		/// </summary>
		public void StartPairing(PairingLink link)
		{
			_owner._logger.LogInformation("Pairing with the platform {Platform}", link.Domain);
			Dispatcher.UIThread.Post(ShowPairing);
		}

		private void PreparePlatformTrust(PlatformTrustPopupViewModel popup)
		{
			popup.Link = _link;
			popup.OnTrusted = StartPairing;
		}

		/// <summary>
		/// The pairing code popup is started with the link captured at construction.
		/// </summary>
		private void ShowPairing()
		{
			_owner.Navigate<PairingCodePopupViewModel>(PreparePairing);
		}

		private void PreparePairing(PairingCodePopupViewModel popup)
		{
			popup.StartAsync(_link);
		}
	}
}
