using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views;

/// <summary>
/// The account screen: the profile, its certificate and keys, the connected drives, and the
/// account's export, import, password, backup, move and lock.
/// </summary>
public partial class UserArrayView : UserControl
{
    public UserArrayView()
    {
        AvaloniaXamlLoader.Load(this);
        // Like the settings pages, it reads its view model from the Splat locator.
        DataContext = Locator.Current.GetService<IUserArrayViewModel>();
    }
}
