/*
 * Templated control showing a header, a subtitle and an optional icon. Header and subtitle are
 * direct properties backed by fields. The icon is a styled property, so styles can also set it,
 * and code reads and writes it only through GetIcon and SetIcon.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;

namespace App.Alerts;

public class IconTextItem : TemplatedControl
{
    public static readonly DirectProperty<IconTextItem, string> HeaderProperty =
        AvaloniaProperty.RegisterDirect<IconTextItem, string>("Titre", o => o.Header, (o, v) => o.Header = v);

    public static readonly DirectProperty<IconTextItem, string> SubtitleProperty =
        AvaloniaProperty.RegisterDirect<IconTextItem, string>("Objet", o => o.Subtitle, (o, v) => o.Subtitle = v);

    public static readonly StyledProperty<IImage?> IconProperty =
        AvaloniaProperty.Register<IconTextItem, IImage?>("Icon");

    private string titre;

    [Content]
    public string Header
    {
        get => titre;
        set => SetAndRaise(HeaderProperty, ref titre, value);
    }

    private string objet;

    public string Subtitle
    {
        get => objet;
        set => SetAndRaise(SubtitleProperty, ref objet, value);
    }

    /// <summary>
    /// No CLR property wraps IconProperty, so bindings and styles target IconProperty itself, and
    /// these methods give code the same access.
    /// </summary>
    public IImage? GetIcon()
    {
        return GetValue(IconProperty);
    }

    public void SetIcon(IImage? value)
    {
        SetValue(IconProperty, value);
    }

    public IconTextItem()
    {
        // Both texts start empty rather than null, so template bindings never see null before a
        // value is set.
        titre = string.Empty;
        objet = string.Empty;
    }
}
