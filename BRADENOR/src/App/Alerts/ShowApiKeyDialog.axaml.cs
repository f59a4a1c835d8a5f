/*
 * Popup user control typed to MainWindowViewModel; its constructor only loads its XAML layout.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using BRADENOR.ViewModels;

namespace App.Alerts;

public partial class PasswordPopup : ReactiveUserControl<MainWindowViewModel>
{
    public PasswordPopup()
    {
        // Builds the controls declared in the matching XAML.
        InitializeComponent();
    }
}
