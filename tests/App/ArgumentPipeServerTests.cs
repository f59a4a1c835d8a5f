using App.Alerts;
using App.Drives;
using App.Providers;
using Avalonia.Headless.XUnit;
using BRADENOR.Models;
using BRADENOR.Services;
using BRADENOR.ViewModels;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Tests.App;

public class ArgumentPipeServerTests
{
    /// <summary>
    /// The server holds the machine's pipe name from its creation on, so one serves the whole run,
    /// as in the program. Its contact, file and command services are not reached on these paths
    /// (creating them stops at a hidden text), so none are given.
    /// </summary>
    private static readonly Lazy<(ArgumentPipeServer Server, IMessageBus Bus)> Program = new(() =>
    {
        var services = CompositionRoot.Build();
        var bus = services.GetRequiredService<IMessageBus>();
        var server = new ArgumentPipeServer(["contextmenu", "/data/report.pdf", "CryptFor"], null!, null!, null!, bus,
            services.GetRequiredService<ILogger<ArgumentPipeServer>>(), null!);
        return (server, bus);
    });

    /// <summary>
    /// A later launch of the program, which finds this one listening. The server opens its next pipe
    /// only after handing the previous request on, so a launch waits for that first.
    /// </summary>
    private static async Task SecondLaunch(params string[] args)
    {
        await Task.Delay(500);
        Assert.True(BRADENOR.Program.HandToRunningInstance(args));
    }

    [AvaloniaFact]
    public async Task ThisLaunchsRequest_WaitsForTheWindow_AndLaterLaunchesAreHeardOverThePipe()
    {
        var (server, bus) = Program.Value;
        var requests = new Queue<TaskCompletionSource<StartupRequest>>(Enumerable.Range(0, 4).Select(_ => new TaskCompletionSource<StartupRequest>()));
        var pending = requests.ToArray();
        bus.Subscribe<StartupRequest>(request => requests.Dequeue().TrySetResult(request));
        Task<StartupRequest> Next(int i) => pending[i].Task.WaitAsync(TimeSpan.FromSeconds(10));

        await server.ProcessStartupAsync();
        await Task.Delay(100);
        Assert.False(pending[0].Task.IsCompleted);

        bus.Publish(new AccountUnlocked());
        var first = await Next(0);
        Assert.Equal((Constants.StartAction.CRYPTFOR, "/data/report.pdf"), (first.Action, first.Argument));

        await SecondLaunch("scheme", "selsavia://GOLDENURL");
        var golden = await Next(1);
        Assert.Equal((Constants.StartAction.GOLDENURL, ""), (golden.Action, golden.Argument));

        // A contact link may carry its card as Base64url of DEFLATE data.
        await SecondLaunch("scheme", "selsavia://IMPORTCONTACT/q1ZyzU3MzFGyUkpMSXRIrUjMLchJ1csvSleqBQA");
        var contact = await Next(2);
        Assert.Equal((Constants.StartAction.IMPORTCONTACT, "{\"Email\":\"ada@example.org\"}"), (contact.Action, contact.Argument));

        await SecondLaunch("contextmenu", "/data/other.pdf", "CryptFor");
        var again = await Next(3);
        Assert.Equal((Constants.StartAction.CRYPTFOR, "/data/other.pdf"), (again.Action, again.Argument));
    }

    private sealed class Warnings : ILogger<MainWindowViewModel>
    {
        public readonly List<Exception?> Errors = new();
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel level, EventId id, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (level == LogLevel.Warning) Errors.Add(exception);
        }
    }

    /// <summary>
    /// The requests the server publishes for a profile link and a contact link reach the main
    /// window's handlers: the profile's import, which stops where it reads the key pair
    /// (HybridKeyWrapper's hidden texts), and the contact's. The account data service is not
    /// reached on these paths (creating it stops at a hidden text), so none is given.
    /// </summary>
    [AvaloniaFact]
    public void ProfileAndContactLinks_ReachTheirHandlers()
    {
        using var folder = new TempProfileFolder();
        var bus = new MessageBus(NullLogger<MessageBus>.Instance);
        var contacts = new ContactManager(folder, null!);
        var accounts = new AccountManager(contacts, null!, null!, null!, bus, null!, new Support.RsaKeyStore(), NullLogger<AccountManager>.Instance, folder);
        var resolver = new ServiceResolver(new ServiceCollection().AddSingleton<IContactManager>(contacts).BuildServiceProvider());
        var warnings = new Warnings();
        var window = new MainWindowViewModel(warnings, folder, new SettingsStore(folder), bus, null!, null!, null!,
            new ConnectivityMonitor(bus), null!, null!, accounts, null!, resolver, null!, null!, null!, null!, null!, null!);

        bus.Publish(new StartupRequest(Constants.StartAction.IMPORTPROFILE, "{\"UserProfile\":{\"Email\":\"ada@example.org\",\"KeyPair\":\"sealed\"}}"));
        bus.Publish(new StartupRequest(Constants.StartAction.IMPORTCONTACT, "{\"Email\":\"bob@example.org\"}"));

        Assert.IsType<TypeInitializationException>(Assert.Single(warnings.Errors));
        Assert.Equal(["bob@example.org"], contacts.GetAllContacts(true).Result.Select(c => c.Email));
    }
}
