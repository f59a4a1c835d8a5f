/*
 * Receives launch arguments from two sources, this process's own command line and later launches
 * that connect over a named pipe. It turns them into StartupRequest or LocalizedText messages on
 * the message bus, or into file commands taken from CommandDispatcher. ProcessStartupAsync and
 * each pipe connection both feed Analysing, which handles the arguments at once or, while
 * is_app_display is false, defers them until the next AccountUnlocked. is_app_display is shared
 * state: AccountUnlocked sets it and a CacheResetMessage with IsInactive false clears it.
 * Deep-link payloads for contacts, certificates and profiles are decoded by Pako before
 * publishing.
 */
using App.Alerts;
using App.Configuration;
using App.Providers;
using Avalonia;
using Avalonia.Threading;
using Core;
using BRADENOR.Models;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System.IO.Compression;
using System.IO.Pipes;
using System.Reactive.Concurrency;
using System.Text;
using System.Text.Json;
using static BRADENOR.Models.Constants;

namespace App.Drives
{
    /// <summary>
    /// Starts listening on the pipe as soon as it is constructed, so no separate start call is
    /// needed.
    /// </summary>
    class ArgumentPipeServer : IStartManagerService, IStartupHandler
    {
        /// <summary>
        /// Arguments passed to this process at launch; ProcessStartupAsync processes them, while
        /// pipe arguments go straight to Analysing without touching this field.
        /// </summary>
        private readonly string[] args;

        private readonly IContactManager _contactManager;
        private readonly FileManager _fileManager;
        private readonly CommandDispatcher _modelCrypt;
        private readonly IMessageBus _events;
        private readonly ILogger<ArgumentPipeServer> _logger;
        private readonly FilePathProvider _folderEnvironment;

        private const string CONTEXTMENU = "contextmenu";
        private const string OPENFILE = "openfile";
        private const string SCHEME = "scheme";
        private const string ENCRYPTDECRYPT = "Encrypt/Decrypt";
        private const string CRYPTFOR = "CryptFor";

        /// <summary>
        /// True once an AccountUnlocked has been seen and no clearing CacheResetMessage has arrived
        /// since; it decides whether arguments are handled now or deferred.
        /// </summary>
        private bool is_app_display = false;
        /// <summary>
        /// Built in the constructor; it schedules the App2 window activation on the ReactiveUI
        /// main-thread scheduler, so callers on any thread may invoke it.
        /// </summary>
        private readonly Action ActivateMainWindow;

        public ArgumentPipeServer(string[] args, IContactManager contactManager, FileManager fileManager, CommandDispatcher modelCrypt, IMessageBus events, ILogger<ArgumentPipeServer> logger, FilePathProvider folderEnvironment)
        {
            this.args = args;
            this._contactManager = contactManager;
            this._fileManager = fileManager;
            this._modelCrypt = modelCrypt;
            this._events = events;
            this._logger = logger;
            this._folderEnvironment = folderEnvironment;

            // At the begining launch pipe
            NamedPipeServerStream pipeServer = new NamedPipeServerStream(Constants.PIPENAME.CYDCLIPIPE.GetCode(), PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
            // The server allows one instance and only the current user. The wait is asynchronous:
            // OnClientConnected runs as a callback when a client connects and gets this stream
            // back through AsyncState.
            pipeServer.BeginWaitForConnection(OnClientConnected, pipeServer);
            ActivateMainWindow = () =>
            {
                App2 app = (App2)Application.Current!;
                RxApp.MainThreadScheduler.Schedule(app.ActivateMainWindow);
            };

            // Declared before assignment so the lambda can capture it and unsubscribe itself.
            ISubscription? dispose = null;
            // One-shot handler: the first AccountUnlocked marks the window as displayed, then
            // unsubscribes on the UI thread.
            dispose = events.On<AccountUnlocked>(async change =>
            {
                is_app_display = true;
                Dispatcher.UIThread.InvokeAsync(() =>
                { 
                    _events.Unsubscribe(dispose!);
                });
            });

            // Any CacheResetMessage whose IsInactive is false clears the displayed flag, so later
            // arguments wait for the next AccountUnlocked.
            _events.On<CacheResetMessage>(g => DesActivate(g));
        }

        public string[] GetStartupArguments()
        {
            return args;
        }

        public async Task ProcessStartupAsync()
        {
            await Analysing(GetStartupArguments());
        }

        private async Task Analysing(string[] args)
        {
            // Empty arguments only bring the window forward, and only when it is already
            // displayed; nothing is deferred.
            if (args.Length == 0)
            { 
                if (is_app_display)
                {
                    ActivateMainWindow.Invoke();
                }
                return;
            }

            if (is_app_display)
            {
                await HandleArgumentsAsync(args);
            }
            else
            {
                // Profile import is published before display; every other request is held until
                // AccountUnlocked fires.
                AnalysingBeforeDisplay(args);
                // Each deferred call registers its own subscription holding its own captured args,
                // and that subscription removes itself after running.
                ISubscription? subscription = null;
                subscription = _events.On<AccountUnlocked>(async change =>
                {
                    is_app_display = true;
                    // The flag is set before handling, so a pipe launch arriving during the await
                    // is handled directly rather than deferred again. HandleArgumentsAsync has no
                    // IMPORTPROFILE branch, so a profile import published earlier is not published
                    // twice.
                    await HandleArgumentsAsync(args);
                    Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        _events.Unsubscribe(subscription!);
                    });
                });
            }
        }

        private void AnalysingBeforeDisplay(string[] args)
        {
            _logger.LogInformation("Analysing: {Joined}", string.Join(",", args));

            try
            {
                // Only a two-element deep link is considered, and only IMPORTPROFILE among its
                // actions; every other case does nothing here and waits for HandleArgumentsAsync.
                if (args.Length == 2 && args[0] == COMMANDS.Deeplink.GetCode())
                {
                    var (itype, texte) = StartActionParser.ParseStartAction(args[1]);
                    if (itype == StartAction.IMPORTPROFILE)
                    {
                        _logger.LogInformation("Analysing by IMPORTPROFILE");
                        ActivateMainWindow.Invoke();
                        _logger.LogInformation("Publication de DeepLink IMPORTPROFILE");
                        _events.Publish(new StartupRequest(StartAction.IMPORTPROFILE, Pako(texte)));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including a failed Pako decode, are logged and swallowed, so Analysing
                // still registers the deferred subscription.
                _logger.LogError("An error occurred while analysing {Message}", ex.Message);
            }
        }

        public void OnClientConnected(IAsyncResult ar)
        {
            try
            {
                _logger.LogInformation("Pipe message received");

                NamedPipeServerStream pipeServer = ar.AsyncState as NamedPipeServerStream;
                // The cast of AsyncState relies on BeginWaitForConnection having passed the server
                // stream itself as state.
                pipeServer.EndWaitForConnection(ar);

                string[]? args;
                using (var memoryStream = new MemoryStream())
                {
                    // CopyTo reads until the client closes its end, so the client must write the
                    // whole JSON array and disconnect before anything is processed; for example,
                    // sending ["a","b"] yields args of length 2.
                    pipeServer.CopyTo(memoryStream);
                    args = JsonSerializer.Deserialize<string[]>(Encoding.Default.GetString(memoryStream.ToArray()), (JsonSerializerOptions?)null);
                }

                foreach (var argument in args!)
                {
                    _logger.LogInformation("Pipe message recu {Argument}", argument);
                }

                // Analysing is marshalled to the UI thread and not awaited, so the pipe is
                // reopened without waiting for the arguments to be handled.
                Dispatcher.UIThread.InvokeAsync(() => Analysing(args!));
                pipeServer.Close();

                // Recommencer l'attente d'une connexion
                pipeServer = new NamedPipeServerStream(Constants.PIPENAME.CYDCLIPIPE.GetCode(), PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
                // A fresh instance is needed for each client; with a one-instance limit it can
                // only be created after the previous one is closed.
                pipeServer.BeginWaitForConnection(OnClientConnected, pipeServer);
            }
            catch (Exception ex)
            {
                _logger.LogError("Pipe message received failed {Message}", ex.Message);
            }
        }

        public async Task HandleArgumentsAsync(string[] args)
        {
            _logger.LogInformation("DispatcherProcessArgsAsync: {Joined}", string.Join(",", args!));
            try
            {
                // Context-menu form: args[1] is the file path and args[2] the action; both action
                // checks run, but a given args[2] matches at most one.
                if (args.Length == 3 && args[0] == COMMANDS.ContextMenu.GetCode())
                {
                    if (args[2] == ENCRYPTDECRYPT)
                    {
                        string path = args[1];
                        _logger.LogInformation("Analysing {Arg} ", args[0]);
                        // The command is chosen by the path's extension after replacing the
                        // GENERAL.CPOINT code with the GENERAL.VIDE code.
                        var encrypteur = _modelCrypt.GetCommand(Path.GetExtension(path).Replace(GENERAL.CPOINT.GetCode(), GENERAL.VIDE.GetCode()));

                        List<PublicKey> allMails = new List<PublicKey>();
                        // SendBatch receives an empty recipient list and null; a false result is
                        // reported to the user as an undecryptable file.
                        var ok =   await encrypteur.SendBatch(path, allMails, null);
                        if (ok==false)
                        {
                            _logger.LogWarning("Analysing  Non d√©chiffrable {Path}", path);
                            _events.Publish(new LocalizedText(UI.ErreurFichierNonDecryptable));
                        }
                    }
                    if (args[2] == CRYPTFOR)
                    {
                        _logger.LogInformation("Analysing {Arg} ", args[0]);
                        _events.Publish(new StartupRequest(StartAction.CRYPTFOR, args[1]));
                    }
                }
                // Open-files form: the length must be exactly 2, so the loop only runs for
                // args[1], which goes to the command for its extension.
                if (args.Length == 2 && args[0] == COMMANDS.OpenFiles.GetCode())
                {
                    ActivateMainWindow.Invoke();

                    for (int i = 1; i < args.Length; i++)
                    {
                        _modelCrypt.GetCommand(Path.GetExtension(args[i]).Replace(GENERAL.CPOINT.GetCode(), GENERAL.VIDE.GetCode())).SendNotice(args[i]);
                    }
                }
                // Deep-link form: ParseStartAction splits args[1] into an action and its payload;
                // at most one of the following branches matches.
                if (args.Length == 2 && args[0] == COMMANDS.Deeplink.GetCode())
                {
                    var (itype, texte) = StartActionParser.ParseStartAction(args[1]);
                    if (itype == StartAction.IMPORTCONTACT)
                    {
                        ActivateMainWindow.Invoke();

                        _logger.LogInformation("Analysing {Arg} ", itype);
                        _logger.LogInformation("Publication de send DeepLink");
                        // Contact and certificate payloads go through Pako; organization and
                        // pairing payloads are published as received.
                        _events.Publish(new StartupRequest(StartAction.IMPORTCONTACT, Pako(texte)));
                    }
                    if (itype == StartAction.IMPORTCERTIFICAT)
                    {
                        ActivateMainWindow.Invoke();
                        _logger.LogInformation("Analysing {Arg} ", itype);
                        _events.Publish(new StartupRequest(StartAction.IMPORTCERTIFICAT, Pako(texte)));
                    }
                    if (itype == StartAction.REGISTERORGANIZATION)
                    {
                        ActivateMainWindow.Invoke();
                        _logger.LogInformation("Analysing {Arg} ", itype);
                        _events.Publish(new StartupRequest(StartAction.REGISTERORGANIZATION, texte));
                    }
                    if (itype == StartAction.PAIR)
                    {
                        ActivateMainWindow.Invoke();
                        _logger.LogInformation("Analysing {Arg} ", itype);

                        _events.Publish(new StartupRequest(StartAction.PAIR, texte));
                    }
                    // GOLDENURL publishes an empty payload and, unlike the other actions, does not
                    // activate the window.
                    if (itype == StartAction.GOLDENURL)
                    {
                        _logger.LogInformation("Analysing {Arg} ", itype);
                        _events.Publish(new StartupRequest(StartAction.GOLDENURL, String.Empty));
                    }
                    // A null action from ParseStartAction is logged with the raw payload and
                    // reported to the user as a deep-link error.
                    if (itype == null)
                    {
                        _logger.LogWarning("Analysing D√©codage d'un start action {Args1}", texte);
                        _events.Publish(new LocalizedText(UI.ErreurDeepLink));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by Pako or the command lookup, ends
                // processing of these arguments and is only logged.
                _logger.LogError("An error occurred while  DispatcherProcessArgsAsync {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Decodes a deep-link payload given in one of two forms: standard Base64 of UTF-8 text, or
        /// Base64url of raw DEFLATE data (DeflateStream expects no zlib header). For example,
        /// "aGk=" decodes directly to "hi".
        /// </summary>
        private string Pako(string texte)
        {
            try
            {
                byte[] decodedBytes = Convert.FromBase64String(texte);
                return Encoding.UTF8.GetString(decodedBytes);
            }
            catch (FormatException)
            {
                // Only a FormatException from the first decode leads here, so text that is valid
                // standard Base64 is never tried as compressed data; errors in this path propagate
                // to the caller's catch.
                byte[] val2;
                using (MemoryStream memoryStream = new MemoryStream(Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(texte)))
                using (MemoryStream memoryStream2 = new MemoryStream())
                {
                    using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
                    {
                        deflateStream.CopyTo(memoryStream2);
                        deflateStream.Flush();
                        val2 = memoryStream2.ToArray();
                        return Encoding.UTF8.GetString(val2);
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every CacheResetMessage subscribed in the constructor; a reset with IsInactive
        /// true keeps the window counted as displayed.
        /// </summary>
        void DesActivate(CacheResetMessage change)
        {
            if (!change.IsInactive)
            {
                is_app_display = false;
            }
        }
    }
}
