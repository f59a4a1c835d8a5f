using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

/// <summary>
/// The popup telling that an action needs a certified account.
/// </summary>
public partial class AccountCertificationRequiredPopup : ReactiveUserControl<AccountCertificationRequiredPopupViewModel>
{
    public AccountCertificationRequiredPopup()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
