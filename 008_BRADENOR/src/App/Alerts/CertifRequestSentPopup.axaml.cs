using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels;
using Splat;

namespace App.Alerts;

public partial class CertifRequestSentPopup : ReactiveUserControl<CertifRequestSentPopupViewModel>
{
    public CertifRequestSentPopup()
    {
        InitializeComponent();
        
        // DataContext is the main window view model, not the declared type, so the
        // ReflectionBindings resolve against it.
        this.DataContext = Locator.Current.GetService<IMainWindowViewModel>();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
