using App.Drives;
using App.Providers;
using Avalonia.Headless.XUnit;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.App;

public class InactivityTimerTests
{
    [AvaloniaFact]
    public async Task TheTimeout_StartsOnlyAtAPress_ThenClosesThePopupsAndLocksTheSession()
    {
        using var folder = new TempProfileFolder();
        var settings = new SettingsStore(folder);
        // A zero timeout lets the lock follow straight after the countdown starts.
        settings.SetInactivityTimeoutMinutes(0);
        var bus = CompositionRoot.Build().GetRequiredService<IMessageBus>();
        var closed = new TaskCompletionSource<CloseDropDownMessage>();
        var reset = new TaskCompletionSource<CacheResetMessage>();
        bus.Subscribe<CloseDropDownMessage>(m => closed.TrySetResult(m));
        bus.Subscribe<CacheResetMessage>(m => reset.TrySetResult(m));

        using var timer = new InactivityTimer(bus, settings);
        // Even at zero, nothing fires before the countdown is started.
        await Task.Delay(200);
        Assert.False(reset.Task.IsCompleted);

        ((IBackgroundService)timer).StopActivityHandler();
        // That call starts the countdown. The lock is published as an inactive cache reset.
        Assert.True((await reset.Task.WaitAsync(TimeSpan.FromSeconds(5))).IsInactive);
        // The popups are closed without asking for a refresh.
        Assert.False((await closed.Task.WaitAsync(TimeSpan.FromSeconds(5))).ShouldRefresh());
    }
}
