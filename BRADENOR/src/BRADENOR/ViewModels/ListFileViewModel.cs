/*
 * Backs a file-browser view over one user's drive connection. It loads the drive listing into
 * AllFiles, filters it into FilesToDisplay, and lets the user navigate folders and upload,
 * download, save, delete, rename, move, encrypt and decrypt entries. The connection is read
 * through the injected delegate on every use, so the view model follows whatever connection that
 * delegate currently returns. Navigation keeps the open folder chain in ActualPath plus back and
 * forward stacks of DriveFileEventArgs, and most operations end in RefreshView, which reloads the
 * last folder of ActualPath and reapplies the filter. Busy, progress, error and refresh signals
 * travel over the message bus, to which Reconnect subscribes this instance.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using App.Alerts;
using App.Configuration;
using App.Drives;
using App.Providers;
using Core;
using BRADENOR.Converters;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using BrireBex.Core;
using BrireBex.Core.Entity;
using BrireBex.Core.Enumeration;
using BrireBex.Core.Exceptions;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using ILogger = Microsoft.Extensions.Logging.ILogger;
namespace BRADENOR.ViewModels;

public class ListFileViewModel : ViewModelBase, ITempFileReleaseHandler
{
    /// <summary>
    /// Shared by all instances; each constructor takes the current value as its own number and then
    /// increments it, so log lines can tell instances apart.
    /// </summary>
    private static int _instanceCount;
    private readonly int _instanceNbr;

    private readonly string FILE_EXTENSION = BRADENOR.Models.Constants.dotcyd;

    private readonly ILogger _logger;

    /// <summary>
    /// Chain of folders from the drive root down to the open folder; an empty collection means the
    /// root listing. Its last element is the folder that RefreshViewWithoutEvent reloads.
    /// </summary>
    private ObservableCollection<DriveFileEntity> _actualPath;
    /// <summary>
    /// What the view binds to: a filtered, folders-first projection of _allFiles that is rebuilt as
    /// a new collection each time rather than edited in place.
    /// </summary>
    private ObservableCollection<DisplayableDriveFileEntity> _filesToDisplay;

    private FileSelected _fileSelected;
    /// <summary>
    /// Drive reference id taken from a double-clicked entry and copied into folders that lack one
    /// before they are entered; set back to null when a folder reload fails.
    /// </summary>
    private string _currentDriveReferenceId;

    /// <summary>
    /// Raw listing of the current folder or of the drive root as last fetched; Filter derives
    /// FilesToDisplay from it, and unique target names are generated against it.
    /// </summary>
    private List<DriveFileEntity> _allFiles;

    /// <summary>
    /// Bound to breadcrumb clicks in the address bar; it trims the path and re-enters the clicked
    /// folder through ArianeClicked.
    /// </summary>
    public ReactiveCommand<DriveFileEntity, Unit> OnClick { get; }

    /// <summary>
    /// Navigation history made of the DriveFileEventArgs that ChangeDirectory pushes; GoBack moves
    /// the top entry to _forwardStack and GoForward moves it back, re-adding its File to the path.
    /// </summary>
    private readonly Stack<IDriveFileHolder> _backwardStack;
    private readonly Stack<IDriveFileHolder> _forwardStack;

    private readonly AddressBarViewModel _addressBar;
    private readonly Avalonia.Controls.Window _window;

    private bool _backNavigationIsEnabled;
    private bool _forwardNavigationIsEnabled;
    private bool _isDeleteButtonEnabled;

    private bool _isListFileView;
    /// <summary>
    /// Mirrors the persisted "delete without asking" setting; when true, showDeleteFolderPopup
    /// deletes at once instead of showing the confirmation.
    /// </summary>
    private bool _checkBoxPopup;

    private bool _isFolderNamePopupVisible;

    private bool _isNewFolderVisible;

    private bool _isButtonEnable;

    private readonly ResourceManager _resourceManager;
    private string _nameDriveFileSelected;

    /// <summary>
    /// Sender kept from showDeleteFolderPopup so that DeleteFromPopup can resolve the same
    /// selection once the user confirms.
    /// </summary>
    private object _sender;
    /// <summary>
    /// Entries recorded by CutCommand and moved by PasteCommand.
    /// </summary>
    private List<DriveFileEntity> _cutFile;
    private bool _isCutFile;
    private int _count;
    private int _countImported;
    private readonly IMessageBus _eventAggregatorService;
    private List<Contact> _contacts;
    private ObservableCollection<Contact> _recipientsToDisplay;
    /// <summary>
    /// Awaited before each bulk encrypt or decrypt task is started in Progress and released when
    /// that task finishes, so this pair decides how many updates run at once.
    /// </summary>
    private readonly ICacheService _semaphoreManager;
    private readonly AppServiceProvider _serviceProvider;
    private readonly FileManager _fileManager;
    private readonly IContactManager _contactManager;
    private readonly Func<UserConnection> _userConnection;
    private bool _isRenamePopUpVisible;

    private DriveFileEntity selectedFile;

    private string newNameRename;
    private string _dropFile;
    private string _folderNameToAdd;

    private FileDialogService _fileDialogService;
    private bool _isDeleteFolderPopupVisible;

    private ISettingsStore _settings;
    private bool _isOffline;
    private bool _isOfflineMode;
    /// <summary>
    /// Provides GenerateUniqueName, which every create, rename, encrypt and decrypt path here uses
    /// to pick a name that does not clash with a given listing.
    /// </summary>
    private readonly INotificationService _uniqueNameService;
    private bool _isDesktopDrive;
    private bool _isMyDocumentFilter;
    private bool _isSharedDocumentFilter;
    private string _searchText;
    /// <summary>
    /// Token source of the pending search debounce; ScheduleFilter cancels and replaces it on every
    /// change of SearchText.
    /// </summary>
    private CancellationTokenSource _filterDebounceCts;
    private AccountManager2 _userConnectionModelManager;
    private bool _isMultiSelection;
    private PopupRecipientsViewModel popupRecipientsVM;
    private bool _driveType;
    private bool _isVisible;

    /// <summary>
    /// Resolves services from the provider, works out the offline state, subscribes to the bus,
    /// builds the recipients popup and, unless in offline mode, starts the initial load without
    /// awaiting it. Throws ArgumentNullException when a connection exists but has no drive client;
    /// a null connection is accepted.
    /// </summary>
    public ListFileViewModel(AppServiceProvider sp, Func<UserConnection> userConnectionProvider, bool isOffline, INotificationService uniqueNameService, ISettingsStore settings)
    {
        _instanceNbr = _instanceCount++;
        _settings = settings;
        _fileManager = sp.GetFileManager();
        _userConnection = userConnectionProvider;
        _userConnectionModelManager = (AccountManager2)sp.GetUserDataService();
        _uniqueNameService = uniqueNameService;
        _serviceProvider = sp;
        _contactManager = sp.GetContactManager();
        _fileDialogService = sp.GetFileDialogService();
        _checkBoxPopup = _settings.IsDeleteFolderCheckBoxChecked();
        _semaphoreManager = sp.GetCacheService();
        IsOffline = isOffline;
        // Offline mode applies only when offline and the provider is not "Desktop". With a null
        // connection the comparison is null != "Desktop", which is true, so offline alone is
        // enough.
        _isOfflineMode = isOffline && _userConnection()?.AccessToken?.Provider != "Desktop";
        if (_userConnection() != null && _userConnection().DriveClient == null)
        {
            throw new ArgumentNullException("driveClient parameter cannot be null");
        }

        _logger = _serviceProvider.GetLogger<ListFileViewModel>();
        _logger.LogInformation("ListFileViewModel created");
        // The address bar receives whatever ActualPath holds at this point; UpdateView and
        // SendUpdate later assign the current ActualPath to it.
        _addressBar = new AddressBarViewModel(ActualPath,
                    sp.GetMessageBus(),
                    sp.GetLogger<AddressBarViewModel>());

        OnClick = ReactiveCommand.Create((
            DriveFileEntity driveFile) => { ArianeClicked(driveFile); });
        // Used as the owner window for the save dialog in SaveAs and the file picker in Importer.
        _window = new ReactiveWindow<IActivatableView>();
        _backwardStack = new Stack<IDriveFileHolder>();
        _forwardStack = new Stack<IDriveFileHolder>();
        _actualPath = new ObservableCollection<DriveFileEntity>();
        _eventAggregatorService = _serviceProvider.GetMessageBus();

        // Reconnect registers handlers on _eventAggregatorService, so it must run after that field
        // is set.
        Reconnect();
        _backNavigationIsEnabled = false;
        _forwardNavigationIsEnabled = false;
        _isListFileView = true;
        _isDeleteFolderPopupVisible = false;
        _isCutFile = false;
        _isNewFolderVisible = true;
        _isDesktopDrive = _userConnection()?.AccessToken?.Provider == "Desktop";
        _resourceManager = new ResourceManager("SELSAVIA-UI.Properties.Resources",
            typeof(CryptDecryptFileConverter).Assembly);

        this.PopupRecipientsViewModel = new PopupRecipientsViewModel(_userConnection(), _contactManager,
            null, _fileManager, _eventAggregatorService, _serviceProvider.GetLogger<PopupRecipientsViewModel>(), _resourceManager);

        if (!IsOfflineMode)
        {
            // BusyEnded is published when the initial load finishes, whether it succeeded or
            // failed.
            InitFiles().ContinueWith(t => { _eventAggregatorService.Publier(new BusyEnded()); });
        }
        
            // True for the "Desktop" provider. AddDriveFolder uses it to choose the root id when
            // no folder is open.
            DriveType = setDriveValueType();
        
    }

    private int Count
    {
        get => _count;
        set => this.RaiseAndSetIfChanged(ref _count, value);
    }

    public PopupRecipientsViewModel PopupRecipientsViewModel
    {
        get => popupRecipientsVM;
        set => this.RaiseAndSetIfChanged(ref popupRecipientsVM, value);
    }

    private int CountFileImported
    {
        get => _countImported;
        set => this.RaiseAndSetIfChanged(ref _countImported, value);
    }

    public bool IsNewFolderVisible
    {
        get => _isNewFolderVisible;
        set => this.RaiseAndSetIfChanged(ref _isNewFolderVisible, value);
    }

    public bool IsDesktopDrive
    {
        get => _isDesktopDrive;
        set => this.RaiseAndSetIfChanged(ref _isDesktopDrive, value);
    }

    public bool IsMyDocumentFilter
    {
        get => _isMyDocumentFilter;
        set => this.RaiseAndSetIfChanged(ref _isMyDocumentFilter, value);
    }

    public bool IsSharedDocumentFilter
    {
        get => _isSharedDocumentFilter;
        set => this.RaiseAndSetIfChanged(ref _isSharedDocumentFilter, value);
    }

    public bool DriveType
    {
        get => _driveType;
        set => this.RaiseAndSetIfChanged(ref _driveType, value);
    }

    public bool IsOffline
    {
        get => _isOffline;
        set => this.RaiseAndSetIfChanged(ref _isOffline, value);
    }

    public bool IsOfflineMode
    {
        get => _isOfflineMode;
        set => this.RaiseAndSetIfChanged(ref _isOfflineMode, value);
    }


    public List<DriveFileEntity> CutFile
    {
        get => _cutFile;
        set => this.RaiseAndSetIfChanged(ref _cutFile, value);
    }

    public bool IsCutFile
    {
        get => _isCutFile;
        set => this.RaiseAndSetIfChanged(ref _isCutFile, value);
    }

    /// <summary>
    /// Both flags are true only for the "Nuage" provider.
    /// </summary>
    public bool IsSharingUnsupported => _userConnection()?.AccessToken?.Provider == "Nuage";
    public bool OffersNextcloudClient => _userConnection()?.AccessToken?.Provider == "Nuage";

    public void ShowNextcloudClientConnect()
    {
        _serviceProvider.GetMessageBus().Publier(new NextcloudClientConnectRequested());
    }

    public bool setDriveValueType()
    {
        return _userConnection()?.AccessToken?.Provider == "Desktop";
    }

    public DriveFileEntity SelectedFile
    {
        get => selectedFile;
        set => this.RaiseAndSetIfChanged(ref selectedFile, value);
    }

    public string NewNameRename
    {
        get => newNameRename;
        set => this.RaiseAndSetIfChanged(ref newNameRename, value);
    }

    public bool IsMultiSelection
    {
        get => _isMultiSelection;
        set => this.RaiseAndSetIfChanged(ref _isMultiSelection, value);
    }
    

    public bool IsFolderNamePopupVisible
    {
        get => _isFolderNamePopupVisible;
        set => this.RaiseAndSetIfChanged(ref _isFolderNamePopupVisible, value);
    }

    public bool CheckboxPopup
    {
        get => _checkBoxPopup;
        set => this.RaiseAndSetIfChanged(ref _checkBoxPopup, value);
    }

    public string FileDriveSelectedName
    {
        get => _nameDriveFileSelected;
        set => this.RaiseAndSetIfChanged(ref _nameDriveFileSelected, value);
    }

    public bool IsDeleteFolderPopupVisible
    {
        get => _isDeleteFolderPopupVisible;
        set => this.RaiseAndSetIfChanged(ref _isDeleteFolderPopupVisible, value);
    }

    public object Sender
    {
        get => _sender;
        set => this.RaiseAndSetIfChanged(ref _sender, value);
    }

    public bool IsButtonEnable
    {
        get => _isButtonEnable;
        set => this.RaiseAndSetIfChanged(ref _isButtonEnable, value);
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => this.RaiseAndSetIfChanged(ref _isVisible, value);
    }

    /// <summary>
    /// Handler for ToggleHolder messages: while anything is selected, the selection buttons are
    /// enabled and the new-folder button is hidden; when nothing is selected it is the other way
    /// round.
    /// </summary>
    private void ButtonEnable(ToggleHolder selectedFilesChangedEvent)
    {
        IsButtonEnable = selectedFilesChangedEvent.Enabled;
        IsNewFolderVisible = !selectedFilesChangedEvent.Enabled;
    }

    public bool IsRenamePopUpVisible
    {
        get => _isRenamePopUpVisible;
        set => this.RaiseAndSetIfChanged(ref _isRenamePopUpVisible, value);
    }


    public List<Contact> Contacts
    {
        get => _contacts;
        set => this.RaiseAndSetIfChanged(ref _contacts, value);
    }

    public ObservableCollection<Contact> RecipientsToDisplay
    {
        get => _recipientsToDisplay;
        set => this.RaiseAndSetIfChanged(ref _recipientsToDisplay, value);
    }


    public string FolderNameToAdd
    {
        get => _folderNameToAdd;
        set => this.RaiseAndSetIfChanged(ref _folderNameToAdd, value);
    }

    /// <summary>
    /// Setting a drop string starts an upload of its CRLF-separated paths without awaiting it.
    /// launchUpload sets this property back to an empty string at the end, which splits into zero
    /// paths and so starts nothing.
    /// </summary>
    public string DropFile
    {
        get => _dropFile;
        set
        {
            this.RaiseAndSetIfChanged(ref _dropFile, value);
            var filesPath = value.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            if (filesPath.Length != 0)
            {
                launchUpload(filesPath);
            }
        }
    }

    /// <summary>
    /// Counts all entries under the given paths, then hands the upload to the connection together
    /// with the collections it may update. Errors are logged and reported. In every case BusyEnded
    /// and UserConnectionInfo(false, ...) are published afterwards, and the latter triggers a
    /// refresh through Reconnect; the counters and DropFile are then reset.
    /// </summary>
    private async Task launchUpload(string[] filePaths)
    {
        CountFileImported = 0;
        _eventAggregatorService.Publier(new BusyStarted());
        _eventAggregatorService.Publier(new ProgressStarted());
        try
        {
            Count = PathEntryCounter.CountEntries(filePaths);
            await _userConnection().UploadMany(filePaths, Count, CountFileImported, FilesToDisplay, AllFiles, ActualPath );
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while uploading files");
            _eventAggregatorService.Publier(new LocalizedText("ErrorMessage", null, "Error"));
        }
        _eventAggregatorService.Publier(new BusyEnded());
        _eventAggregatorService.Publier(new UserConnectionInfo(false, _userConnection()));
        Count = 0;
        CountFileImported = 0;
        DropFile = "";
    }

    public bool BackNavigationIsEnabled
    {
        get => _backNavigationIsEnabled;
        private set => this.RaiseAndSetIfChanged(ref _backNavigationIsEnabled, value);
    }

    public bool ForwardNavigationIsEnabled
    {
        get => _forwardNavigationIsEnabled;
        private set => this.RaiseAndSetIfChanged(ref _forwardNavigationIsEnabled, value);
    }

    public bool IsDeleteButtonEnabled
    {
        get => _isDeleteButtonEnabled;
        private set => this.RaiseAndSetIfChanged(ref _isDeleteButtonEnabled, value);
    }
    /// <summary>
    /// Plain backing property with no change notification; the UI sees changes only through
    /// FilesToDisplay.
    /// </summary>
    private List<DriveFileEntity> AllFiles
    {
        get { return _allFiles; }
        set
        {
            _allFiles = value;
        }
    }

    public bool IsListFileView
    {
        get => _isListFileView;
        set => this.RaiseAndSetIfChanged(ref _isListFileView, value);
    }

    public ObservableCollection<DriveFileEntity> ActualPath
    {
        get => _actualPath;
        private set => this.RaiseAndSetIfChanged(ref _actualPath, value);
    }

    public ObservableCollection<DisplayableDriveFileEntity> FilesToDisplay
    {
        get => _filesToDisplay;
        private set => this.RaiseAndSetIfChanged(ref _filesToDisplay, value);
    }

    public FileSelected FileSelected
    {
        get => _fileSelected;
        set => this.RaiseAndSetIfChanged(ref _fileSelected, value);
    }

    /// <summary>
    /// Assignments that are ordinal-equal to the current value return early, so they do not restart
    /// the debounce; every real change schedules a filter pass 250 ms later.
    /// </summary>
    public string SearchText
    {
        get => _searchText;
        set
        {
            if (string.Equals(_searchText, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _searchText, value);
            ScheduleFilter();
        }
    }
    /// <summary>
    /// Toggles between list view and the other view, then recomputes the selection.
    /// GetSelectedItems runs after the toggle, so it reads the selection through the view that was
    /// just switched to.
    /// </summary>
    public void ChangeView(object dataGrid)
    {
        IsListFileView = !IsListFileView;
        var items = GetSelectedItems(dataGrid).Cast<DriveFileEntity>().ToList();
        ApplySelection(items);
        _eventAggregatorService.Publier(new ToggleHolder(items.Count > 0));
    }

    /// <summary>
    /// Loads the whole drive listing through GetDriveDatasAsync instead of one folder. Fetch errors
    /// are only logged; if nothing has been loaded, FilesToDisplay is left as it was.
    /// </summary>
    public async Task InitFiles()
    {
        if (_userConnection() != null)
        {
            // Dereferences DriveClient, which the constructor has already required to be non-null
            // whenever a connection exists.
            _logger.LogInformation(
                $"Initialize drive content for instance {_instanceNbr} and cloudtype {_userConnection().DriveClient.DriveTypeName}");
        }

        try
            {
                UserConnection? userConnection = _userConnection();
                if (userConnection?.DriveClient != null)
                _allFiles = await userConnection.DriveClient.GetDriveDatasAsync();
        }
        catch (Exception e)
        {
            _logger.LogError("Error retriveing datas: " + e.Message);
        }

        if (_allFiles != null)
        {
            // This unfiltered list is immediately replaced by the one Filter builds next.
            FilesToDisplay = new ObservableCollection<DisplayableDriveFileEntity>(_allFiles
                .Select(a => DriveFileExtensions.ToDisplayable(a)).OrderBy(x => !x.IsFolder));
            Filter();
        }
    }

    public void EncryptSelectionCommand(object sender)
    {
        Progress(sender, true);
    }

    public void DecryptSelectionCommand(object sender)
    {
        Progress(sender, false);
    }

    /// <summary>
    /// Bulk encrypt (crypt true) or decrypt over the selection, run on a thread-pool task. It first
    /// gathers the target files, descending into folders through RecursiveFolder, then runs one
    /// SendUpdate per file. Example: decrypting a folder that holds a.txt and b with the accepted
    /// extension gathers only b.
    /// </summary>
    public async Task Progress(object sender, bool crypt)
    {
        var selection = GetSelectedItems(sender).Cast<DriveFileEntity>().ToList();
        _eventAggregatorService.Publier(new ProgressStarted());
        await Task.Run(async () =>
        {
            var count = 0;
            var fileToEncrypt = new List<DriveFileEntity>();
            try
            {
                foreach (var file in selection)
                {
                    // Checked before any update is queued, so one file that already has the
                    // accepted extension cancels the whole encryption batch with a notice.
                    if (DriveFileExtensions.HasAcceptedExtension(file) && crypt)
                    {
                        throw new ServiceException();
                    }

                    if (file.IsFolder)
                    {
                        await RecursiveFolder(file.Id, fileToEncrypt, crypt);
                    }
                    else
                    {
                        if (!crypt && DriveFileExtensions.HasAcceptedExtension(file))
                        {
                            fileToEncrypt.Add(file);
                        }

                        if (crypt)
                        {
                            fileToEncrypt.Add(file);
                        }
                    }
                }

                var tasks = new List<Task>();

                foreach (var entity in fileToEncrypt)
                {
                    // The loop waits here before starting each task, and each task releases in its
                    // finally block, so the loop itself stalls while the limit is reached.
                    await _semaphoreManager.WaitAsync();

                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            // Publishes a running index and the total, such as "3" and "5",
                            // together with the crypt flag; count is shared by all the queued
                            // tasks.
                            _eventAggregatorService.Publier(
                                new LabeledFlag($"{++count}", $"{fileToEncrypt.Count}", crypt));
                            string targetFileName = null;

                            if (crypt)
                            {
                                // The target is the crypt-transformed name, made unique against
                                // _allFiles, the listing of the folder currently shown.
                                targetFileName = _uniqueNameService.GenerateUniqueName(_allFiles, INotificationService.CryptName(entity.Name));
                            }
                            else
                            {
                                targetFileName = _uniqueNameService.GenerateUniqueName(_allFiles, INotificationService.deCryptName(entity.Name));
                            }
                            // Passing false makes SendUpdate refresh on the UI dispatcher without
                            // publishing busy events for each file.
                            await SendUpdate(entity, crypt, targetFileName, false);
                        }
                        finally
                        {
                            _semaphoreManager.Release();
                        }
                    }));
                }

                await Task.WhenAll(tasks);
                // Published once every update has finished; the UserConnectionInfo handler in
                // Reconnect reloads the folder when the message concerns this drive.
                _eventAggregatorService.Publier(new UserConnectionInfo(false, _userConnection()));
            }
            catch (ServiceException)
            {
                // Reached when an already-encrypted file was found while gathering; nothing has
                // been updated at that point, because gathering runs before any task is queued.
                _eventAggregatorService.Publier(
                    new LocalizedNotice("ErrorEncryptMultiSELSAVIA"));
                _eventAggregatorService.Publier(new UserConnectionInfo(true, _userConnection()));
            }
        });
    }

    /// <summary>
    /// Applies the same selection rules as Progress to the children of a folder fetched by id,
    /// recursing into subfolders and appending matches to the shared list. When encrypting, it
    /// throws ServiceException at the first file that already has the accepted extension.
    /// </summary>
    private async Task RecursiveFolder(string folderId, List<DriveFileEntity> List, bool crypt)
    {
        var fileList = await _userConnection().DriveClient.GetDriveFolderAsync(folderId);
        foreach (var file in fileList)
        {
            if (DriveFileExtensions.HasAcceptedExtension(file) && crypt)
            {
                throw new ServiceException();
            }

            if (file.IsFolder)
            {
                await RecursiveFolder(file.Id, List, crypt);
            }
            else
            {
                if (!crypt && DriveFileExtensions.HasAcceptedExtension(file))
                {
                    List.Add(file);
                }

                if (crypt)
                {
                    List.Add(file);
                }
            }
        }
    }

    /// <summary>
    /// A message concerns this instance when either connection is null or when it carries this very
    /// connection object; equal but distinct instances do not match.
    /// </summary>
    private bool ConcernsThisDrive(UserConnection source)
    {
        UserConnection display = _userConnection();
        return source == null || display == null || ReferenceEquals(source, display);
    }

    /// <summary>
    /// Brackets the reload with BusyStarted and BusyEnded. ContinueWith publishes BusyEnded even
    /// when the reload faults, and awaiting the continuation does not rethrow that fault.
    /// </summary>
    public async Task RefreshView()
    {
        _eventAggregatorService.Publier(new BusyStarted());
        await RefreshViewWithoutEvent().ContinueWith(task => { _eventAggregatorService.Publier(new BusyEnded()); });
    }

    /// <summary>
    /// Reloads the folder at the end of ActualPath. With an empty ActualPath, Last throws, and the
    /// catch falls back to the whole drive listing; GoBackHome reaches the root view this way. The
    /// fallback also clears _currentDriveReferenceId, and any error raised inside the fallback
    /// propagates to the caller.
    /// </summary>
    private async Task RefreshViewWithoutEvent()
    {
        var uc = _userConnection();
        _logger.LogDebug(
            $"Refreshing drive content for instance {_instanceNbr} and cloudtype {(uc == null ? "" : uc.DriveClient.DriveTypeName)}");

        if (uc == null)
        {
            return;
        }

        try
        {
            var path = ActualPath.Last();
            AllFiles = await uc.DriveClient.GetDriveFolderAsync(path.Id, path.ParentReferenceDriveId);

            FilesToDisplay = new ObservableCollection<DisplayableDriveFileEntity>(AllFiles
                .Select(a => DriveFileExtensions.ToDisplayable(a)).OrderBy(x => !x.IsFolder));
            // Copies the open folder's ParentReferenceDriveId onto the displayed entries whose
            // ParentId is that folder's Id.
            transferParentRefId(ActualPath.Last());
            Filter();
        }
        catch (Exception e)
        {
            AllFiles = await uc.DriveClient.GetDriveDatasAsync();
            FilesToDisplay = new ObservableCollection<DisplayableDriveFileEntity>(AllFiles
                .Select(a => DriveFileExtensions.ToDisplayable(a))
                .OrderBy(x => !x.IsFolder));
            Filter();
            _currentDriveReferenceId = null;
        }
    }

    /// <summary>
    /// Copies the selection into a list and runs the downloads on a new dedicated thread with an
    /// async void delegate, so this method returns as soon as the thread starts. Each file is
    /// fetched after the drive client's access token is set, then saved under its display name.
    /// BusyEnded is published in finally whether the downloads succeed or not.
    /// </summary>
    public async Task Download(object sender)
    {
        IList items;
        var selectedItems = GetSelectedItems(sender);
        if (selectedItems.Count > 0)
        {
            _eventAggregatorService.Publier(new BusyStarted());
            items = new List<DriveFileEntity>(selectedItems.Cast<DriveFileEntity>().ToArray());

            Thread thread = new Thread(
                async void () =>
                {
                    try
                    {
                        // Items are cast to DisplayableDriveFileEntity here because DisplayName is
                        // needed as the save name.
                        foreach (DisplayableDriveFileEntity selectedFile in items)
                        {
                            await _userConnection().DriveClient.SetAccessToken(_userConnection().AccessToken);
                            var fileContent = await _userConnection().DriveClient.GetFileContentAsync(selectedFile);
                            // The accepted-extension flag tells the file manager whether the
                            // stream holds an encrypted file.
                            await _fileManager.SaveStreamAsync(fileContent, selectedFile.DisplayName, DriveFileExtensions.HasAcceptedExtension(selectedFile));
                        }
                        await RefreshView();

                    }
                    catch (Exception e)
                    {
                        _logger.LogInformation("Error while downloading file :  " + e.ToString());
                        _eventAggregatorService.Publier(new LocalizedNotice("ErrorAccessingFile"));
                    } finally
                    {
                        _eventAggregatorService.Publier(new BusyEnded());
                    }
                });
            thread.Start();
            
        }
    }

    /// <summary>
    /// Shows one save dialog per selected file, in turn, with the file's display name as the
    /// default. Files with the accepted extension go through ExtractStreamAsync; all others are
    /// written as they are. ArgumentNullException is only logged, other errors also show a notice,
    /// and BusyEnded is published in every case.
    /// </summary>
    public async Task SaveAs(object sender)
    {
        var dialog = new SaveFileDialog();
        AddFiltersSaveFileDialog(dialog);
        var selectedItems = GetSelectedItems(sender).Cast<DriveFileEntity>().ToList();
        _eventAggregatorService.Publier(new BusyStarted());
        try
        {
            foreach (DriveFileEntity selectedFile in selectedItems)
            {

                await _userConnection().DriveClient.SetAccessToken(_userConnection().AccessToken);
                var fileContent = await _userConnection().DriveClient.GetFileContentAsync(selectedFile);
                dialog.InitialFileName = DriveFileExtensions.ToDisplayable(selectedFile).DisplayName;
                string result = await dialog.ShowAsync(_window);


                if (DriveFileExtensions.HasAcceptedExtension(selectedFile))
                {

                    await _fileManager.ExtractStreamAsync(fileContent, result);

                }
                else
                {
                    _fileManager.WriteStreamToFile(fileContent, result);
                }
            }

            await RefreshView();
        }
        catch (ArgumentNullException e)
        {
            _logger.LogInformation(e.ToString());
        }
        catch (Exception e)
        {
            _logger.LogInformation("Error while savong file " + e.ToString());
            _eventAggregatorService.Publier(new LocalizedNotice("ErrorAccessingFile"));

        } finally
        {
            _eventAggregatorService.Publier(new BusyEnded());
        }
    }

    /// <summary>
    /// In the non-list view, the selection comes from the IsSelected flags as a new list. In list
    /// view, a Button is unwrapped to its CommandParameter and a DataGrid's live SelectedItems
    /// collection is returned. Any other sender yields an empty list.
    /// </summary>
    public IList GetSelectedItems(object sender)
    {
        
        if (!IsListFileView)
        {
            var filesToDisplay = _filesToDisplay;
            return (filesToDisplay ?? Enumerable.Empty<DisplayableDriveFileEntity>())
                .Where(x => x.IsSelected)
                .Cast<DriveFileEntity>()
                .ToList();
        }

        object source = sender;
        if (source is Button button)
        {
            source = button.CommandParameter;
        }

        if (source is DataGrid grid)
        {
            return grid.SelectedItems;
        }

        return new List<DriveFileEntity>();
    }

    /// <summary>
    /// Toggles the own-documents filter. The two filters exclude each other, so turning one on
    /// turns the other off, while both may be off together.
    /// </summary>
    public void SetMyDocumentFilter()
    {
        IsMyDocumentFilter = !IsMyDocumentFilter;

        if (IsMyDocumentFilter)
            IsSharedDocumentFilter = false;

        Filter();
    }

    public void SetSharedDocumentFilter()
    {
        IsSharedDocumentFilter = !IsSharedDocumentFilter;

        if (IsSharedDocumentFilter)
            IsMyDocumentFilter = false;

        Filter();
    }

    /// <summary>
    /// Rebuilds FilesToDisplay from _allFiles: the ownership filter first, then a case-insensitive
    /// name match when the search text is not blank, with folders before files. Example: with
    /// search "rep" and the own-documents filter on, "Report.pdf" owned by another mail is dropped
    /// by the owner test.
    /// </summary>
    private void Filter()
    {
        if (_allFiles == null)
        {
            FilesToDisplay = new ObservableCollection<DisplayableDriveFileEntity>();
            return;
        }

        // Reads the current connection's AccessToken.Email, so a connection with an access token
        // is required whenever _allFiles is set.
        var query = _allFiles.AsEnumerable()
            .Where(a => ToDisplay(IsUserMailDisplay(a.OwnerMail, _userConnection().AccessToken.Email)));

        if (!string.IsNullOrWhiteSpace(_searchText))
        {
            query = query.Where(f =>
                f.Name.Contains(_searchText, StringComparison.OrdinalIgnoreCase));
        }

        // The sort key !IsFolder is false for folders, so folders come first; OrderBy is stable,
        // so folders and files each keep their source order.
        FilesToDisplay = new ObservableCollection<DisplayableDriveFileEntity>(query
                .Select(a => DriveFileExtensions.ToDisplayable(a))
                .OrderBy(x => !x.IsFolder));
    }

    /// <summary>
    /// Debounce: cancels and disposes the pending delay before starting a new one, so a burst of
    /// keystrokes leads to one Filter call 250 ms after the last. The returned task is discarded on
    /// purpose.
    /// </summary>
    private void ScheduleFilter()
    {
        _filterDebounceCts?.Cancel();
        _filterDebounceCts?.Dispose();

        var cancellationTokenSource = new CancellationTokenSource();
        _filterDebounceCts = cancellationTokenSource;
        _ = FilterAfterDelayAsync(cancellationTokenSource.Token);
    }

    private async Task FilterAfterDelayAsync(CancellationToken cancellationToken)
    {
        try
        {
            // A cancellation during the delay throws TaskCanceledException, which the empty catch
            // below swallows.
            await Task.Delay(250, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Filter replaces a bound collection, so it is run on the UI thread.
            await Dispatcher.UIThread.InvokeAsync(Filter);
        }
        catch (TaskCanceledException)
        {
        }
    }

    /// <summary>
    /// On a "Desktop" drive every entry counts as the user's own, so the shared filter hides
    /// everything and the own-documents filter hides nothing.
    /// </summary>
    private bool IsUserMailDisplay(string ownerMail, string userMail)
    {
        return string.Equals(ownerMail, userMail, StringComparison.OrdinalIgnoreCase) || IsDesktopDrive;
    }

    /// <summary>
    /// An own entry is hidden only by the shared filter, and any other entry only by the
    /// own-documents filter; with neither filter on, everything shows.
    /// </summary>
    private bool ToDisplay(bool ownedByUser)
    {
        if (ownedByUser)
        {
            if (IsSharedDocumentFilter == true)
            {
                return false;
            }

            return true;
        }

        if (IsMyDocumentFilter == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Handler for ActiveFlag messages; it enables the delete button while the flag is active.
    /// </summary>
    private void RecipientsButtonEnable(ActiveFlag selectedRecipientChangedEvent)
    {
        IsDeleteButtonEnabled = selectedRecipientChangedEvent.IsActive;
    }

    /// <summary>
    /// Resolves the selection like GetSelectedItems but lazily; in list view a sender that is not a
    /// DataGrid leaves it null, and nothing happens. The OneDrive shared-folder check runs inside
    /// the try, so its NotImplementedException ends up as the generic error notice here. Count is
    /// reset afterwards whatever the outcome.
    /// </summary>
    public async Task Delete(object sender)
    {

        object source = sender;
        if (source is Button button)
        {
            source = button.CommandParameter;
        }

        IEnumerable<DriveFileEntity> selectedFiles = null;

        if (!IsListFileView)
        {
            var filesToDisplay = _filesToDisplay;
            selectedFiles = (filesToDisplay ?? Enumerable.Empty<DisplayableDriveFileEntity>())
                .Where(x => x.IsSelected)
                .Cast<DriveFileEntity>();
        }
        else
        {
            if (source is DataGrid grid)
            {
                // The cast is deferred, so the grid's selection is read while
                // DeleteSelectedFilesAsync iterates over it.
                selectedFiles = grid.SelectedItems.Cast<DriveFileEntity>();
            }
        }

        if (selectedFiles != null)
        {
            try
            {
                VerifSharedFolderOneDrive();
                var deletionResult = await DeleteSelectedFilesAsync(selectedFiles);
                switch (deletionResult)
                {
                    case FileDeletionStatus.Ok:
                        await RefreshView();
                        break;
                    case FileDeletionStatus.NoAccess:
                        _eventAggregatorService.Publier(new LocalizedNotice(_resourceManager.GetString("ErrorNoAccessToFile")));
                        break;
                    case FileDeletionStatus.Error:
                        _eventAggregatorService.Publier(new LocalizedNotice(_resourceManager.GetString("ErrorMessage")));
                        _logger.LogError("Une erreur est survenue lors de la suppression des fichiers.");
                        break;
                }
            }
            catch (Exception e)
            {
                _eventAggregatorService.Publier(new LocalizedNotice(_resourceManager.GetString("ErrorMessage")));
                _logger.LogError(e, "Une erreur est survenue lors de la suppression des fichiers.");
            }

            Count = 0;
        }

    }

    /// <summary>
    /// Deletes in order and stops at the first failure, returning NoAccess or Error. Example: with
    /// three files where the second returns NoAccess, the first is deleted, the third is never
    /// tried, and NoAccess is returned. An empty selection returns Ok.
    /// </summary>
    private async Task<FileDeletionStatus> DeleteSelectedFilesAsync(
        IEnumerable<DriveFileEntity> selectedFiles)
    {
        var finalStatus = FileDeletionStatus.Ok;

        foreach (var selectedFile in selectedFiles)
        {
            _logger.LogInformation("Suppression du fichier {0}", selectedFile.Id);

            // The access token is set on the client before each delete.
            await _userConnection().DriveClient.SetAccessToken(_userConnection().AccessToken);

            var individualStatus = await _userConnection().DriveClient.DeleteFileAsync(selectedFile);

            if (individualStatus == FileDeletionStatus.NoAccess)
            {
                finalStatus = FileDeletionStatus.NoAccess;
            }
            else if (individualStatus == FileDeletionStatus.Error)
            {
                finalStatus = FileDeletionStatus.Error;
            }

            if (finalStatus != FileDeletionStatus.Ok)
            {
                break;
            }
        }

        return finalStatus;
    }

    /// <summary>
    /// Unless the "delete without asking" setting is on, shows the confirmation with the selection
    /// count and the last selected name, and remembers the sender for DeleteFromPopup. Otherwise it
    /// starts Delete at once without awaiting it.
    /// </summary>
    public void showDeleteFolderPopup(object sender)
    {
        if (!CheckboxPopup)
        {
            IsDeleteFolderPopupVisible = true;

            var selectedItems = GetSelectedItems(sender).Cast<DriveFileEntity>().ToList();
            Count = selectedItems.Count();
            FileDriveSelectedName = selectedItems.Last().Name;
            Sender = sender;
        }
        else
        {
            Delete(sender);
        }
    }

    /// <summary>
    /// Closing without confirming also clears the checkbox, so a tick is persisted only through
    /// DeleteFromPopup.
    /// </summary>
    public void CloseDeleteFolderPopup()
    {
        IsDeleteFolderPopupVisible = false;
        CheckboxPopup = false;
    }

    /// <summary>
    /// Delete runs unawaited. The checkbox is saved only when ticked, so this path can turn the
    /// setting on but not off.
    /// </summary>
    public void DeleteFromPopup()
    {
        Delete(Sender);
        if (CheckboxPopup)
            _settings.SaveDeleteFolderCheckBox(CheckboxPopup);
        IsDeleteFolderPopupVisible = false;
    }

    /// <summary>
    /// Inside another user's OneDrive folder it shows a not-implemented notice. Otherwise it opens
    /// a multi-select picker whose result starts an upload through OnFileDialogResult.
    /// </summary>
    public async Task Importer()
    {
        try
        {
            VerifSharedFolderOneDrive();
            await _fileDialogService.PickFilesAsync(OnFileDialogResult, _window, "", "", true);
        }
        catch (NotImplementedException e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("NotImplementedYet"));
        }
    }

    /// <summary>
    /// Throws NotImplementedException when the provider is "MSOneDrive" and the open folder's owner
    /// mail differs from the user's mail; at the root, with an empty path, nothing is checked.
    /// Callers turn the exception into a notice.
    /// </summary>
    private void VerifSharedFolderOneDrive()
    {
        if (ActualPath.Count != 0)
        {
            if (ActualPath.Last()?.OwnerMail != _userConnection().AccessToken.Email 
                && _userConnection().AccessToken.Provider == "MSOneDrive")
            {
                throw new NotImplementedException();
            }
        }
    }

    private void OnFileDialogResult(string[] filePaths)
    {
        launchUpload(filePaths);
    }

    /// <summary>
    /// Handler for ConnectionHolder messages: ignores messages for other connections; otherwise
    /// starts a refresh without awaiting it and publishes BusyEnded right away, besides the
    /// BusyEnded that the refresh publishes itself.
    /// </summary>
    public void RefreshViewAsync(ConnectionHolder longProcess)
    {
        if (!ConcernsThisDrive(longProcess?.Connection))
        {
            return;
        }

        RefreshView();
        _eventAggregatorService.Publier(new BusyEnded());
    }

    /// <summary>
    /// Re-uploads a local file over a drive entry on a background task that is not awaited, so this
    /// method returns once the task is queued. BusyEnded is published here only on error, and
    /// callback runs after the task ends either way. A blank path skips the task, and with it the
    /// callback.
    /// </summary>
    public async Task Update(string path, DriveFileEntity file, PublicKey[] pubKeys,
        RemoteAesEntry[] remoteAesEntries, Action callback)
    {
        _logger.LogInformation("Update file from {0}", path);
        _eventAggregatorService.Publier(new BusyStarted());
        if (!string.IsNullOrWhiteSpace(path))
        {
            DropFile = "";
            Task.Run(async () =>
            {
                try
                {
                    // The parent reference id is passed only for entries that someone else owns or
                    // that are shared; the user's own unshared entries get null.
                    if (file.OwnerMail != _userConnection().AccessToken.Email || file.IsShared)
                    {
                        await _userConnection().Update(path, file, file.ParentReferenceDriveId, pubKeys, remoteAesEntries);
                    }
                    else
                    {
                        await _userConnection().Update(path, file, null, pubKeys, remoteAesEntries);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, "Error while updating file");
                    _eventAggregatorService.Publier(new LocalizedText("ErrorMessage", null, "Error"));
                    _eventAggregatorService.Publier(new BusyEnded());
                }
                finally
                {
                    callback.Invoke();
                }
            });
        }
    }

    /// <summary>
    /// Drops the last path element, moves the top history entry to the forward stack, then reloads.
    /// Both ActualPath and _backwardStack must be non-empty, since RemoveAt and Pop throw
    /// otherwise. Back is disabled once either one runs out.
    /// </summary>
    public void GoBack()
    {
        ActualPath.RemoveAt(ActualPath.Count - 1);
        var action = _backwardStack.Pop();
        _forwardStack.Push(action);
        if (_backwardStack.Count <= 0 || ActualPath.Count == 0)
        {
            BackNavigationIsEnabled = false;
        }

        ForwardNavigationIsEnabled = true;
        UpdateView();
    }

    /// <summary>
    /// Breadcrumb click: trims ActualPath to the folders before the clicked one, then
    /// ChangeDirectory re-adds it, refreshes and pushes a new history entry. Example: with the path
    /// [A, B, C], clicking B leaves [A], and ChangeDirectory makes it [A, B].
    /// </summary>
    private void ArianeClicked(DriveFileEntity folder)
    {
        var index = ActualPath.IndexOf(folder);

        while (ActualPath.Count > index)
        {
            ActualPath.RemoveAt(index);
        }

        if (ActualPath.Count == 0)
        {
            BackNavigationIsEnabled = false;
        }
        ChangeDirectory(folder);
    }

    /// <summary>
    /// Replaces ActualPath with an empty collection; the refresh then hits Last on that empty path
    /// and falls back to the full drive listing. The history stacks are left as they are.
    /// </summary>
    public void GoBackHome()
    {
        ActualPath = new ObservableCollection<DriveFileEntity>();

        UpdateView();

        BackNavigationIsEnabled = false;
    }

    /// <summary>
    /// Peeks the top forward entry, re-adds its File to the path, moves the entry to the back stack
    /// and reloads. The forward stack must be non-empty, and its top must be a DriveFileEventArgs,
    /// which is what ChangeDirectory pushes.
    /// </summary>
    public void GoForward()
    {
        var folderModificationEvent = (DriveFileEventArgs)_forwardStack.Peek();
        _actualPath.Add(folderModificationEvent.File);
        var action = _forwardStack.Pop();
        if (_forwardStack.Count <= 0)
        {
            ForwardNavigationIsEnabled = false;
        }

        BackNavigationIsEnabled = true;
        _backwardStack.Push(action);
        UpdateView();
    }

    /// <summary>
    /// Acts on the double-clicked entry: in list view the grid's current item, otherwise the first
    /// flagged item. Folders are entered and files are opened.
    /// </summary>
    public async Task DoubleClickAction(object sender)
    {
        DriveFileEntity driveFile;

        if (IsListFileView)
        {
            if (sender is DataGrid grid)
                driveFile = (grid.SelectedItem as DriveFileEntity);
            else
                return;
        }
        else
        {
            var filesToDisplay = _filesToDisplay;
            driveFile = (filesToDisplay ?? Enumerable.Empty<DisplayableDriveFileEntity>())
                .FirstOrDefault(x => x.IsSelected);
        }

        if (driveFile == null) return;


        // A non-null reference id becomes the current one, so folders entered afterwards inherit
        // it in ChangeDirectory.
        if (driveFile.ParentReferenceDriveId != null)
            _currentDriveReferenceId = driveFile.ParentReferenceDriveId;

        if (driveFile.IsFolder)
        {
            ChangeDirectory(driveFile);
        }
        else
        {
            await OpenFile(driveFile);
        }
    }

    /// <summary>
    /// Fetches the content, has the file manager decrypt it, then opens the result with this
    /// instance as the temp-file release handler. A fetch failure ends with an ErrorOpenFile
    /// notice. IOException is reported as the file being already open, and ConfigurationException
    /// is caught with no notice or log.
    /// </summary>
    private async Task OpenFile(DriveFileEntity file)
    {
        Stream fileContentStream;

        try
        {
            fileContentStream = await _userConnection().DriveClient.GetFileContentAsync(file);
        }
        catch (Exception e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("ErrorOpenFile", file.Name));
            return;
        }

        try
        {
            var filePopUpResult = _fileManager.DecryptFileAsync(fileContentStream,
                file);
            var decryptedInfos = await filePopUpResult;

            await _fileManager.OpenDecryptedFileAsync(decryptedInfos, file, (ITempFileReleaseHandler)this);
        }
        catch (IOException)
        {
            _logger.LogError(file.Name + " is already opened");
            _eventAggregatorService.Publier(new LocalizedNotice("ErrorFileAlreadyOpened", file.Name));
        }
        catch (InvalidFileException iKe)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("ErrorAccessDeniedFile", file.Name));
            _logger.LogError(iKe, "Vous n'avez pas accès au fichier " + file.Name);
        }
        catch (ConfigurationException)
        {
        }
        catch (Exception e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("ErrorOpenFile", file.Name));
            _logger.LogError(e, "Error reading file " + file.Name);
        }
    }

    /// <summary>
    /// async void, so callers do not wait for it. Entering a folder that is already in the path
    /// does nothing. Otherwise the folder is appended and reloaded before the history entry is
    /// built, so the entry holds the new folder's listing; the forward stack is cleared and the
    /// entry is published on the bus.
    /// </summary>
    private async void ChangeDirectory(DriveFileEntity file)
    {
        // A folder with no reference id inherits the current one, which DoubleClickAction set from
        // the last double-clicked entry.
        if (file.ParentReferenceDriveId == null)
            file.ParentReferenceDriveId = _currentDriveReferenceId;
        if (!_actualPath.Contains(file))
        {
            _actualPath.Add(file);
            await RefreshView();
            ForwardNavigationIsEnabled = false;
            BackNavigationIsEnabled = true;
            var folderModificationEvent = new DriveFileEventArgs(file, _allFiles);
            _backwardStack.Push(folderModificationEvent);
            _forwardStack.Clear();
            _eventAggregatorService.Publier(folderModificationEvent);
        }
    }

    /// <summary>
    /// Changes entries of FilesToDisplay in place, matching them by ParentId against the given
    /// folder's Id.
    /// </summary>
    private void transferParentRefId(DriveFileEntity file)
    {
        var filesToChange =
            FilesToDisplay.Where(f => f.ParentId == file.Id).ToList();

        foreach (var f in filesToChange) f.ParentReferenceDriveId = file.ParentReferenceDriveId;
    }

    /// <summary>
    /// The task returned by SetAccessToken is not awaited here.
    /// </summary>
    public void DefinePath()
    {
        _userConnection().DriveClient.SetAccessToken(_userConnection().AccessToken);
    }

    /// <summary>
    /// Reload used after navigation: sets the token, points the address bar at the current path and
    /// starts RefreshView without awaiting it. The continuation publishes a BusyEnded of its own
    /// besides RefreshView's, and the catch covers only synchronous failures such as one in
    /// DefinePath.
    /// </summary>
    public void UpdateView()
    {
        try
        {
            _eventAggregatorService.Publier(new BusyStarted());
            DefinePath();
            _addressBar.ActualPath = ActualPath;
            RefreshView().ContinueWith( task => _eventAggregatorService.Publier(new BusyEnded()));
        }
        catch
        {
            _eventAggregatorService.Publier(new BusyEnded());
        }
    }
    
    /// <summary>
    /// Recomputes FileSelected and the multi-selection flag from whatever GetSelectedItems returns
    /// for this sender.
    /// </summary>
    public void SetSelectedFile(object sender)
    {
        var items = GetSelectedItems(sender).Cast<DriveFileEntity>().ToList();
        ApplySelection(items);
    }

    /// <summary>
    /// Applies only to the non-list view: copies the ListBox selection into each item's IsSelected
    /// flag, which the other selection readers in this class rely on, then updates FileSelected and
    /// broadcasts whether anything is selected. A null SelectedItems counts as nothing selected.
    /// </summary>
    public void SyncGridSelection(object sender)
    {
        if (IsListFileView || _filesToDisplay == null)
            return;

        if (sender is not ListBox listBox)
            return;

        var selectedItemsSet = listBox.SelectedItems?.Cast<DisplayableDriveFileEntity>().ToHashSet() ?? new HashSet<DisplayableDriveFileEntity>();
        foreach (var item in _filesToDisplay)
        {
            item.IsSelected = selectedItemsSet.Contains(item);
        }

        var items = selectedItemsSet.Cast<DriveFileEntity>().ToList();
        ApplySelection(items);
        _eventAggregatorService.Publier(new ToggleHolder(selectedItemsSet.Count > 0));
    }

    /// <summary>
    /// Clears only the IsSelected flags; FileSelected and IsMultiSelection keep their values.
    /// </summary>
    public void ClearGridSelection()
    {
        var filesToDisplay = _filesToDisplay;
        foreach (var item in filesToDisplay ?? Enumerable.Empty<DisplayableDriveFileEntity>())
        {
            item.IsSelected = false;
        }
    }

    /// <summary>
    /// FileSelected describes the last item of the selection; an empty selection yields a default
    /// FileSelected.
    /// </summary>
    private void ApplySelection(IList<DriveFileEntity> items)
    {
        IsMultiSelection = items.Count > 1;

        var lastSelectedFile = items.LastOrDefault();
        FileSelected = lastSelectedFile == null
            ? new FileSelected()
            : BuildFileSelected(lastSelectedFile);
    }

    /// <summary>
    /// For a file it keeps the entity and whether the file has the accepted extension; for a
    /// folder, file stays null. isFileCryptedAndNotFolder is true for folders, for entries with no
    /// ParentId and for encrypted files, and Crypt refuses to encrypt a single entry when it is
    /// true. Example: a plain file with a ParentId gives false, so Crypt goes ahead.
    /// </summary>
    private FileSelected BuildFileSelected(DriveFileEntity driveFile)
    {
        var fileSelected = new FileSelected();

        if (!driveFile.IsFolder)
        {
            fileSelected.file = driveFile;
            fileSelected.isFileCrypted = DriveFileExtensions.HasAcceptedExtension(driveFile);
            fileSelected.isFolder = false;
        }
        else
        {
            fileSelected.file = null;
            fileSelected.isFileCrypted = false;
            fileSelected.isFolder = true;
        }

        fileSelected.isFileCryptedAndNotFolder =
            driveFile.IsFolder ||
            driveFile.ParentId == null ||
            fileSelected.isFileCrypted;

        // Only displayable entries can carry IsProtected; any other entity gives false.
        fileSelected.isInProtectedSpace = driveFile is DisplayableDriveFileEntity d && d.IsProtected;
        return fileSelected;
    }

    /// <summary>
    /// Adds a "txt" filter and an all-files filter to the save dialog.
    /// </summary>
    public void AddFiltersSaveFileDialog(SaveFileDialog dialog)
    {
        dialog.Filters.Add(new FileDialogFilter()
            { Name = "text", Extensions = { "txt" } });
        dialog.Filters.Add(new FileDialogFilter()
            { Name = "all", Extensions = { "*" } });
    }

    /// <summary>
    /// Creates a folder whose name comes from FolderNameToAdd, made unique against AllFiles, under
    /// the open folder. With an empty path it goes to the root: on a "Desktop" drive the root id is
    /// the access token value, otherwise the literal "root". The name field is then cleared and the
    /// listing reloaded.
    /// </summary>
    public async Task<DriveFileEntity> AddDriveFolder()
    {
        IsFolderNamePopupVisible = false;
        var parentFolder = ActualPath.LastOrDefault();
        _eventAggregatorService.Publier(new BusyStarted());

        DriveFileEntity folderCreated = await _userConnection().DriveClient
            .CreateDriveFolderAsync(_uniqueNameService.GenerateUniqueName(AllFiles, _folderNameToAdd), parentFolder?.Id ?? 
                                                                                                        (DriveType ? _userConnection().AccessToken.AccessToken : "root"));
        FolderNameToAdd = "";

        // RefreshViewWithoutEvent is used because BusyStarted/BusyEnded are published around it here.
        await RefreshViewWithoutEvent();
        _eventAggregatorService.Publier(new BusyEnded());

        return folderCreated;
    }

    public void changeView()
    {
        IsListFileView = !IsListFileView;
        IsListFileView = !IsListFileView;
    }

    /// <summary>
    /// Opens the new-folder popup unless the open folder is another user's OneDrive folder, which
    /// shows a not-implemented notice instead.
    /// </summary>
    public void GetFolderName()
    {
        try
        {
            VerifSharedFolderOneDrive();
            IsFolderNamePopupVisible = true;
        }
        catch (NotImplementedException e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("NotImplementedYet"));
        }
    }
    
    /// <summary>
    /// Asks the connection to encrypt or decrypt one entry into targetFileName, then refreshes.
    /// With visuel true it uses UpdateView with busy events; with false it runs the same steps on
    /// the UI thread and waits for them, which is how Progress refreshes after each file. Each
    /// known failure type maps to its own notice.
    /// </summary>
    private async Task SendUpdate(DriveFileEntity file, bool crypt, string? targetFileName, bool visuel = true )
    {
        if (file != null || !file.IsFolder)
        {
            try
            {
                await _userConnection().SendUpdate(file, crypt, targetFileName, null);
                if (visuel)
                {
                    UpdateView();
                }
                else
                {
                    await Dispatcher.UIThread.InvokeAsync(async () =>
                    {
                        DefinePath();
                        _addressBar.ActualPath = ActualPath;
                        await RefreshViewWithoutEvent();
                    });
                }
            }
            catch (InvalidFileException iKe)
            {
                _eventAggregatorService.Publier(new LocalizedNotice("ErrorAccessDeniedFile", file.Name));
                _logger.LogError("Vous n'avez pas accès au fichier " + file.Name);
            }
            catch (Crypto.CryptoException kEce)
            {
                _logger.Log(LogLevel.Error, "Error while Crypt : " + kEce);
                _eventAggregatorService.Publier(new LocalizedNotice("ErrorEncrypting"));
            }
            catch (SharpCompress.Common.IncompleteArchiveException e)
            {
                _eventAggregatorService.Publier(new LocalizedNotice("ErrorDecryptingWrongKey"));
            }
            catch (ApimException e)
            {
                _eventAggregatorService.Publier(new LocalizedNotice(LocalizationHelper.LocalizeAndLog(e, _logger)));
            }
            catch (Exception e)
            {
                _logger.Log(LogLevel.Error, "File not supported : " + e);
                _eventAggregatorService.Publier(new LocalizedNotice("ErrorFileSupported", file?.Name));
            }
        }
    }
    
    /// <summary>
    /// Works from the FileSelected that ApplySelection computed. A folder goes through the bulk
    /// Progress path; a single file not flagged by isFileCryptedAndNotFolder is encrypted under a
    /// unique crypt name inside RunScopedAsync; anything else gets the already-encrypted error.
    /// </summary>
    public async void Crypt(object sender)
    {

        if (FileSelected.isFolder)
        {
            await Progress(sender, true);
        } else if (!FileSelected.isFileCryptedAndNotFolder)
        {
            
            var file = GetFileEntityFromSender(sender);
            await ScopedTaskExtensions.RunScopedAsync(_eventAggregatorService, () => SendUpdate(file, true, _uniqueNameService.GenerateUniqueName(_allFiles, INotificationService.CryptName(file.Name))));
        }
        else
        {
            _eventAggregatorService.Publier(new LocalizedText("ErrorAlreadyEncrypted", null,
                    "Error"));
        }
    }
    
    /// <summary>
    /// Mirror of Crypt: folders go to bulk decryption, single files only when they have the
    /// accepted extension, and everything else gets the not-encrypted error.
    /// </summary>
    public async void DeCrypt(object sender)
    {

        if (FileSelected.isFolder)
        {
            await Progress(sender, false);
        }else if (!FileSelected.isFolder && FileSelected.isFileCrypted)
        {
            var file = GetFileEntityFromSender(sender);
            await ScopedTaskExtensions.RunScopedAsync(_eventAggregatorService, () => SendUpdate(file, false, _uniqueNameService.GenerateUniqueName(_allFiles, INotificationService.deCryptName(file.Name))));
        }
        else
        {
            _eventAggregatorService.Publier(new LocalizedText("ErrorNotAlreadyEncrypted", null,
                    "Error"));
        }
    }

    /// <summary>
    /// Builds the final name from NewNameRename and makes it unique against the other displayed
    /// entries, so the entry's own current name never counts as a clash, then renames by id. Every
    /// status closes the popup, and only Ok reloads the view.
    /// </summary>
    public async Task Rename()
    {
        var otherFiles = new List<DriveFileEntity>(_filesToDisplay
            .Where(item => item.Id != selectedFile.Id)
            .ToList());

        var baseName = NewNameRename;
        var newName = NewNameRename;

        // For files with the accepted extension, the user edits only the base name and the
        // extension is added back. For "abc" with extension "selsavia" the new name is "abc.selsavia".
        if (DriveFileExtensions.HasAcceptedExtension(selectedFile))
        {
            newName = baseName + "." + SelectedFile.Extension;
        }

        var uniqueFileName = _uniqueNameService.GenerateUniqueName(otherFiles, newName);

        var status = await _userConnection().DriveClient.RenameFileAsync(uniqueFileName, SelectedFile.Id);

        switch (status)
        {
            case FileRenameStatus.Ok:
                UpdateView();
                IsRenamePopUpVisible = false;
                break;
            case FileRenameStatus.NoAccess:
                _eventAggregatorService.Publier(new LocalizedNotice(_resourceManager.GetString("ErrorNoAccessToFile")));
                IsRenamePopUpVisible = false;
                break;
            case FileRenameStatus.Error:
                _eventAggregatorService.Publier(new LocalizedNotice(_resourceManager.GetString("ErrorMessage")));
                _logger.LogError("Une erreur est survenue lors de la suppression des fichiers.");
                IsRenamePopUpVisible = false;
                break;
        }
        
    }

    /// <summary>
    /// Opens the rename popup for the entry the sender points at, unless the open folder is another
    /// user's OneDrive folder.
    /// </summary>
    public void StartRename(object sender)
    {
        try
        {
            VerifSharedFolderOneDrive();
            SelectedFile = GetFileEntityFromSender(sender);
            if (DriveFileExtensions.HasAcceptedExtension(selectedFile))
            {
                // For files with the accepted extension, the last four characters of the name are
                // cut off for editing, and Rename appends "." and the extension again.
                NewNameRename = selectedFile.Name[..^4];
            }
            else
            {
                NewNameRename = selectedFile.Name;
            }

            IsRenamePopUpVisible = true;
        }
        catch (NotImplementedException e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("NotImplementedYet"));
        }
    }

    public void CloseRenameForm()
    {
        IsRenamePopUpVisible = false;
    }
    
    /// <summary>
    /// Reloads, then rebuilds FilesToDisplay once more from the loaded list.
    /// </summary>
    public async Task CallRefreshAsync()
    {
        await RefreshView();
        Filter();
    }
    
    /// <summary>
    /// Single-entry form of GetSelectedItems: in the non-list view the first flagged item, in list
    /// view the DataGrid's SelectedItem after unwrapping a Button, and null for any other sender.
    /// </summary>
    private DriveFileEntity GetFileEntityFromSender(object sender)
    {
        if (!IsListFileView)
        {
            var filesToDisplay = _filesToDisplay;
            return (filesToDisplay ?? Enumerable.Empty<DisplayableDriveFileEntity>())
                .FirstOrDefault(x => x.IsSelected);
        }

        if (sender is Button button)
        {
            sender = button.CommandParameter;
        }

        if (sender is DataGrid grid)
        {
            return (DriveFileEntity)grid.SelectedItem;
        }

        return null;
    }

    /// <summary>
    /// Opens the recipients popup only when the click falls in the recipients column on a shared
    /// entry, using the first selected item.
    /// </summary>
    public void ClickOnShare(object sender)
    {
        if (sender is DataGrid)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (dataGrid.SelectedItems.Count > 0)
            {
                var selectedItem = (DriveFileEntity)dataGrid.SelectedItems[0];
                // The (object) cast turns this into a reference comparison between the column
                // header and the localized string.
                if (dataGrid.CurrentColumn.Header == (object)LocalizedStrings.Recipients_FileName() && selectedItem.IsShared)
                {
                    ShowRecipientsForm(sender);
                }
            }
        }
    }

    /// <summary>
    /// Gives the popup the file from FileSelected, which is null for folders, before launching it.
    /// </summary>
    public async void ShowRecipientsForm(object sender)
    {

        popupRecipientsVM.FileSelected = FileSelected.file;
        await PopupRecipientsViewModel.launch(sender);
    }
    
    /// <summary>
    /// Requires FileSelected.file to be set, which happens only when the last selected entry is a
    /// file; the new view model is handed over through the bus.
    /// </summary>
    public void ShowEncryptFor()
    {
        EncryptForViewModel encryptFor = new EncryptForViewModel(_contactManager, FileSelected.file.Id, _serviceProvider,
            _eventAggregatorService, _fileManager);
        _eventAggregatorService.Publier(new EncryptViewModelCreateEvent(encryptFor));
    }
    public void CloseFolderNamePopUp()
    {
       IsFolderNamePopupVisible = false;
    }

    /// <summary>
    /// Only records what to move, and PasteCommand does the move. The selection is copied into a
    /// new list, so later selection changes do not alter it.
    /// </summary>
    public void CutCommand(object sender)
    {
        try {
            VerifSharedFolderOneDrive();
            IsCutFile = true;
            var selectedItems = GetSelectedItems(sender);
            CutFile = selectedItems.OfType<DriveFileEntity>().ToList();
        }
        catch (NotImplementedException e)
        {
            _eventAggregatorService.Publier(new LocalizedNotice("NotImplementedYet"));
        }
    }

    /// <summary>
    /// Moves the cut entries into the open folder, or into the root id chosen as in AddDriveFolder.
    /// IsCutFile is cleared whether or not the move throws, while CutFile keeps its entries.
    /// </summary>
    public async Task PasteCommand()
    {
        string targetFolderId;

        if (ActualPath.Count > 0)
        {
            targetFolderId = ActualPath.Last().Id;
        }
        else
        {
            if (_userConnection().AccessToken.Provider == "Desktop")
            {
                targetFolderId = _userConnection().AccessToken.AccessToken;
            }
            else
            {
                targetFolderId = "root";
            }
                
        }

        try
        {
            await MoveFiles(CutFile, targetFolderId);
            IsCutFile = false;
            await RefreshView();
        }
        catch (Exception e)
        {
            IsCutFile = false;
            _logger.LogError("Error while moving file : " + e);
            _eventAggregatorService.Publier(new LocalizedText(_resourceManager.GetString("ErrorMovingFile"), null,
                "Error"));
        }
    }
    
    /// <summary>
    /// Does nothing when the connection has no drive client. Errors are logged and reported here
    /// and are not rethrown, and BusyEnded is published only after a successful move.
    /// </summary>
    public async Task MoveFiles(List<DriveFileEntity> filesToMove, string destinationFolderId)
    {
        if (_userConnection().DriveClient != null)
        {
            try
            {
                _eventAggregatorService.Publier(new BusyStarted());
                await _userConnection().MoveFiles(filesToMove, destinationFolderId);
                _eventAggregatorService.Publier(new BusyEnded());
                await RefreshView();
            }
            catch (Exception e)
            {
                _logger.LogError("An error occured while moving files : " + e.Message);
                _eventAggregatorService.Publier(new LocalizedText("ErrorMessage", null, "Error"));
            }
        }
    }


    /// <summary>
    /// Subscribes this instance, as owner, to bus messages: ToggleHolder sets the button state,
    /// ActiveFlag enables delete, UserConnectionInfo and ConnectionHolder refresh when they concern
    /// this drive, CloseDropDownMessage closes the popups and may refresh, and ItemHolder switches
    /// the offline state.
    /// </summary>
    internal void Reconnect()
    {
        _eventAggregatorService.Register(this);
        _eventAggregatorService.Register<ToggleHolder>(ButtonEnable, this);
        _eventAggregatorService.Register<ActiveFlag>(RecipientsButtonEnable, this);
        _eventAggregatorService.Register<UserConnectionInfo>(a =>
        {
            if (ConcernsThisDrive(a?.Connection))
            {
                // Not awaited and without busy events, so the bus handler returns at once.
                RefreshViewWithoutEvent();

            }
        }, this);
        _eventAggregatorService.Register<ConnectionHolder>(RefreshViewAsync, this);
        _eventAggregatorService.Register<CloseDropDownMessage>(async a =>
        {
            IsDeleteFolderPopupVisible = false;
            IsRenamePopUpVisible = false;
            IsFolderNamePopupVisible = false;
            if (a.ShouldRefresh())
            {
                await RefreshView();
            }
            
        }, this);
        
        _eventAggregatorService.Register<ItemHolder>(async a =>
        {
            var user = _userConnection();
            // Incremental sync mode is what marks the view as offline; leaving it with a
            // non-"Desktop" provider refreshes the connection and then reloads the folder.
            IsOffline = a.Item == SyncMode.Incremental;
            IsOfflineMode = IsOffline && user != null && user.AccessToken.Provider != "Desktop";
            if (!IsOffline && user != null && user.AccessToken.Provider != "Desktop")
            {
                IsOfflineMode = false;
                await _userConnectionModelManager.RefreshConnectionAsync(user);
                await RefreshView();
            }
        }, this);
    }
}
