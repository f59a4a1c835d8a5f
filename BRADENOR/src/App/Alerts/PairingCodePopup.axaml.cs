using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

/// <summary>
/// The popup that shows the code pairing the program with a platform, to confirm or cancel.
/// </summary>
public partial class PairingCodePopup : ReactiveUserControl<PairingCodePopupViewModel>
{
    public PairingCodePopup()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
