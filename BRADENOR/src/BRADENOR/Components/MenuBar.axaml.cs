/*
 * Menu bar user control whose view model is typed as the main window's, with its layout loaded
 * from XAML.
 */
using System.Reactive;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using BRADENOR.ViewModels;

namespace BRADENOR.Components;

public partial class MenuBar : ReactiveUserControl<IMainWindowViewModel>
{
    public MenuBar()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds this control's content from its paired XAML markup.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
