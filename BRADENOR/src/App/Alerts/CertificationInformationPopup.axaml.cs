using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

/// <summary>
/// The popup explaining the account's certification, with the button that asks for it.
/// </summary>
public partial class CertificationInformationPopup : ReactiveUserControl<CertificationInformationPopupViewModel>
{
    public CertificationInformationPopup()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
