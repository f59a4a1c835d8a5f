using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using Avalonia;
using Avalonia.ReactiveUI;
using App.Providers;
using BRADENOR.Models;

namespace BRADENOR
{
    /// <summary>
    /// The program's start: hands the command line to an instance already running, or builds the
    /// Avalonia application and runs it with the desktop lifetime.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (!HandToRunningInstance(args))
                BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        }

        /// <summary>
        /// Writes the arguments to the running instance's pipe (ArgumentPipeServer) as a JSON array
        /// and closes it; false when no instance answers.
        /// </summary>
        public static bool HandToRunningInstance(string[] args)
        {
            using var pipe = new NamedPipeClientStream(".", Constants.PIPENAME.CYDCLIPIPE.GetCode(), PipeDirection.InOut, PipeOptions.CurrentUserOnly);
            try
            {
                pipe.Connect(500);
            }
            catch (TimeoutException)
            {
                return false;
            }
            pipe.Write(Encoding.Default.GetBytes(JsonSerializer.Serialize(args)));
            return true;
        }

        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App2>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace()
            .UseReactiveUI();
    }
}
