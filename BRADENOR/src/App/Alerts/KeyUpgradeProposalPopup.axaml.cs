/*
 * Avalonia user control with no logic of its own; its content comes from the paired XAML markup.
 */
namespace App.Alerts;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

public partial class KeyUpgradeProposalPopup : UserControl
{
    public KeyUpgradeProposalPopup()
    {
        // The XAML must be loaded here so the control is built before use.
        InitializeComponent();
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
}
