/*
 * Routes taps on the alert's controls to its view model: the cancel button always cancels, and any
 * other tapped sender acts on the current alert state.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

public partial class AlertView : ReactiveUserControl<AlertViewModel>
{
    private readonly Canvas _canvas;
    
    public AlertView()
    {
        InitializeComponent();
        // Runs after the XAML load, because the named control only exists once the markup is
        // loaded.
        _canvas = this.FindControl<Canvas>("Rectangle")!;
    }
    
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public void OnTapped(object? sender, TappedEventArgs e)
    {
        var viewModel = (AlertViewModel)DataContext!;
        // Cancel is checked first, so it applies whatever the alert state is.
        if (sender is Button { Name: "ButtonCancel" })
        {
            viewModel.CancelAction();
            return;
        }

        // Any state other than these two leaves the tap ignored.
        if (viewModel.AlertState == AlertViewModel.ALERT_KEY_EXPIRE)
        {
            viewModel.ShowCertificationPopup();
        }
        else if (viewModel.AlertState == AlertViewModel.ALERT_KEM_EXPIRE)
        {
            viewModel.StartKemMigration();
        }
    }
}
