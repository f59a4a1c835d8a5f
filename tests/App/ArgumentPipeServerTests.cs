using System.IO.Pipes;
using System.Text.Json;
using App.Alerts;
using App.Drives;
using App.Providers;
using Avalonia.Headless.XUnit;
using BRADENOR.Models;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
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

    private static async Task SecondLaunch(params string[] args)
    {
        using var pipe = new NamedPipeClientStream(".", Constants.PIPENAME.CYDCLIPIPE.GetCode(), PipeDirection.InOut, PipeOptions.CurrentUserOnly);
        await pipe.ConnectAsync(5000);
        await pipe.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(args));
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

        bus.Publish(new MarkerEleven());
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
}
