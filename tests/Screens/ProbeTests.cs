using Xunit;
using App.Alerts;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using BRADENOR.ViewModels;

namespace Tests.Screens;

public class ProbeTests
{
    [AvaloniaFact]
    public void Probe()
    {
        var view = new ModalError { DataContext = new ModalErrorViewModel { ModalAlertError = "x" } };
        var window = new Window { Content = view };
        window.Show();
        Assert.NotNull(view.FindControl<Button>("CloseButton"));
    }
}
