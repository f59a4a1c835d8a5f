using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views;

/// <summary>
/// The settings screen: download folder, language, inactivity lock, custom Google client, and the
/// groups, Nextcloud clients and paired sessions pages.
/// </summary>
public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        AvaloniaXamlLoader.Load(this);
        // Like the settings pages it holds, it reads its view model from the Splat locator.
        DataContext = Locator.Current.GetService<ISettingsViewModel>();
    }
}
