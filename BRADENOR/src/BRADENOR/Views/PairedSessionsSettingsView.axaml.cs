/*
 * Loads its Avalonia markup, then binds to a view model resolved through Splat.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views;

public partial class PairedSessionsSettingsView : UserControl
{
    public PairedSessionsSettingsView()
    {
        InitializeComponent();

        // Bindings declared in the markup resolve against this instance.
        DataContext = Locator.Current.GetService<IPairedSessionsViewModel>();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
