using App.Providers;
using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;

[assembly: AvaloniaTestApplication(typeof(Tests.Screens.ScreensApp))]

namespace Tests.Screens;

/// <summary>
/// The program's own application class (its composition root and Splat registrations included),
/// run on Avalonia's headless platform.
/// </summary>
public static class ScreensApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App2>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseReactiveUI();
}
