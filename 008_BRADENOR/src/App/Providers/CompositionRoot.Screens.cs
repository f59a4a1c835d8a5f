using Avalonia.Controls;
using BRADENOR.Views;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Splat;

namespace App.Providers
{
    /// <summary>
    /// The screens' part of the composition root: the view models the container creates, the
    /// Splat registrations the views read their view models from, and the main window.
    /// </summary>
    public static partial class CompositionRoot
    {
        static void AddScreens(IServiceCollection services)
        {
        }

        /// <summary>
        /// Views that take their view model from Splat.Locator find it here; the routed popups find
        /// their views through the view locator.
        /// </summary>
        public static void RegisterViews(IServiceProvider provider)
        {
        }

        public static Window CreateMainWindow(IServiceProvider provider)
        {
            return new MainWindow();
        }
    }
}
