using Avalonia;
using Avalonia.ReactiveUI;
using App.Providers;

namespace BRADENOR
{
    /// <summary>
    /// The program's start: builds the Avalonia application and runs it with the desktop lifetime.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App2>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace()
            .UseReactiveUI();
    }
}
