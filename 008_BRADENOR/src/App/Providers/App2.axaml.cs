using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using BRADENOR.Views;
using Microsoft.Extensions.DependencyInjection;

namespace App.Providers
{
    /// <summary>
    /// The application: builds the composition root and shows the main window.
    /// </summary>
    public partial class App2 : Application
    {
        public IServiceProvider Services { get; private set; }

        public override void Initialize() => AvaloniaXamlLoader.Load(this);

        public override void OnFrameworkInitializationCompleted()
        {
            Services = CompositionRoot.Build();
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
                desktop.MainWindow = new MainWindow();
            base.OnFrameworkInitializationCompleted();
        }
    }
}
