using System.Reactive.Linq;
using App.Alerts;
using App.Drives;
using App.Providers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;
using ReactiveUI;

namespace BRADENOR.Views
{
    /// <summary>
    /// The main window: the menu, the screen NavigationState names, the popups the view model's
    /// flags open, and the routed popups over them. Closing it hides it in the tray.
    /// </summary>
    public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
    {
        public MainWindow()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (DataContext is not MainWindowViewModel viewModel)
                return;
            // These views read hidden texts while they are built, so each comes in when its flag
            // first turns on rather than with the window.
            BuildWhen(viewModel.WhenAnyValue(vm => vm.IsSaveKeyPopupsVisible), "SaveKeyPopupHost", () => new ImportAccountPopup());
            BuildWhen(viewModel.WhenAnyValue(vm => vm.IsProgressVisible), "ProgressHost", () => new MainView());
            BuildWhen(viewModel.WhenAnyValue(vm => vm.IsSpinnerVisible), "SpinnerHost", () => new SpinnerView());
            BuildWhen(viewModel.WhenAnyValue(vm => vm.EncryptFVM).Select(popup => popup != null), "EncryptForHost", () => new ContactPermissionView2 { [!DataContextProperty] = new Binding(nameof(MainWindowViewModel.EncryptFVM)) });
        }

        private void BuildWhen(IObservable<bool> flag, string hostName, Func<Control> create)
        {
            var host = this.FindControl<Panel>(hostName);
            flag.Where(on => on).Take(1)
                .Subscribe(_ => host.Children.Add(create()));
        }

        /// <summary>
        /// The welcome page's first choice leads to the registration form.
        /// </summary>
        private void OnCreateAccount(object sender, RoutedEventArgs e)
        {
            ViewModel.IsWelcomePagePopupVisible = false;
            ViewModel.IsRegisterPopinVisible = true;
        }

        /// <summary>
        /// Closing hides the window in the tray: at once when the user asked not to be told again,
        /// otherwise after the popup that tells it.
        /// </summary>
        protected override void OnClosing(WindowClosingEventArgs e)
        {
            base.OnClosing(e);
            if (ViewModel == null || e.CloseReason is WindowCloseReason.ApplicationShutdown or WindowCloseReason.OSShutdown)
                return;
            e.Cancel = true;
            if (ViewModel.CheckboxPopup)
                ((App2)Application.Current).HideMainWindow();
            else
                ViewModel.IsConfirmPopupVisible = true;
        }
    }
}
