/*
 * Avalonia user control that builds its visual content by loading its paired XAML at construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace App.Alerts;

public partial class DeleteFolderPopup : UserControl
{
    public DeleteFolderPopup()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
