/*
 * Code-behind for a reactive Avalonia control typed to CertifRequestSentPopupViewModel, with its
 * layout loaded from XAML.
 */
using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels;
using Splat;

namespace App.Alerts;

public partial class CertifRequestSentPopup : ReactiveUserControl<CertifRequestSentPopupViewModel>
{
    public CertifRequestSentPopup()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads the paired XAML markup into this instance to build its visual content.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
