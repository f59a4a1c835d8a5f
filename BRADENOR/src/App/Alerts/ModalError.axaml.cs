using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

/// <summary>
/// The error popup: the message its view model carries and the button that closes it.
/// </summary>
public partial class ModalError : ReactiveUserControl<ModalErrorViewModel>
{
    public ModalError()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
