/*
 * Avalonia view for the approval popup, typed to its view model, with its layout loaded from XAML
 * when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

public partial class NextcloudClientApprovalPopup : ReactiveUserControl<NextcloudClientApprovalPopupViewModel>
{
    public NextcloudClientApprovalPopup()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the matching XAML markup into this instance; the constructor calls it first.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
