/*
 * User control that builds its content from paired XAML when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace App.Alerts;

public partial class ExportMyContactPopUp : UserControl
{
    public ExportMyContactPopUp()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loads this class's XAML into the instance through Avalonia's runtime loader.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
