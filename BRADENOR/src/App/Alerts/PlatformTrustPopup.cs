/*
 * Avalonia user control typed to PlatformTrustPopupViewModel; its constructor builds the visual
 * content by loading this class's XAML.
 */
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels;
using Avalonia.ReactiveUI;

namespace App.Alerts;

/// <summary>
/// Code-behind for PlatformTrustPopup.
/// </summary>
public partial class PlatformTrustPopup : ReactiveUserControl<PlatformTrustPopupViewModel>
{
    public PlatformTrustPopup()
    {
        // The control has no content until its markup loads here.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
