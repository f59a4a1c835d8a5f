using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

/// <summary>
/// The success popup: its title, its message and the button that closes it.
/// </summary>
public partial class ModalSuccess : ReactiveUserControl<ModalSuccessViewModel>
{
    public ModalSuccess()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
