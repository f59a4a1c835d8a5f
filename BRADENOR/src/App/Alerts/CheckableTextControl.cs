/*
 * Templated control carrying a caption string and a checked flag as direct properties that its
 * template can bind to. The caption is the XAML content, and the two start as an empty string and
 * false.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Metadata;

namespace App.Alerts;

public class CheckableTextControl : TemplatedControl
{
    public static readonly DirectProperty<CheckableTextControl, string> CaptionProperty =
        AvaloniaProperty.RegisterDirect<CheckableTextControl, string>("Titre", o => o.Caption, (o, v) => o.Caption = v);

    public static readonly DirectProperty<CheckableTextControl, bool> CheckedProperty =
        AvaloniaProperty.RegisterDirect<CheckableTextControl, bool>("IsOpen", o => o.Checked, (o, v) => o.Checked = v);

    private string titre;

    [Content]
    public string Caption
    {
        get => titre;
        // SetAndRaise raises the change notification only when the new value differs, and template
        // bindings update from that notification.
        set => SetAndRaise(CaptionProperty, ref titre, value);
    }

    private bool isOpen;

    public bool Checked
    {
        get => isOpen;
        set => SetAndRaise(CheckedProperty, ref isOpen, value);
    }

    public CheckableTextControl()
    {
        titre = string.Empty;
        isOpen = false;
    }
}
