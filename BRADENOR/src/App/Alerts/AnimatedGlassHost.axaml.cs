using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using App.Localization2;
namespace App.Alerts;
public partial class PopupPanelView: UserControl
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    internal global::Avalonia.Controls.Primitives.Popup InfoPopup;
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    internal global::Avalonia.Controls.Button ActionButton;

    public PopupPanelView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
    [ExcludeFromCodeCoverage]
    public void BindNamedControls(bool a = true) {
        if (a) {
            InitializeComponent();
        }
        var scope = this.FindNameScope();
        InfoPopup = (global::Avalonia.Controls.Primitives.Popup)scope?.Find(StringTable.Hu());
        ActionButton = (global::Avalonia.Controls.Button)scope?.Find(StringTable.Hh());
    }
}
