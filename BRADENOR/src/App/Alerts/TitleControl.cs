/*
 * Templated control with a single title string, the XAML content, held as a direct property. It
 * starts empty, and its setter notifies bindings only when the text actually changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Metadata;

namespace App.Alerts;

public class TitleControl : TemplatedControl
{
    public static readonly DirectProperty<TitleControl, string> TitleProperty =
        AvaloniaProperty.RegisterDirect<TitleControl, string>("Titre", o => o.Title, (o, v) => o.Title = v);

    private string valeur;

    [Content]
    public string Title
    {
        get => valeur;
        set => SetAndRaise(TitleProperty, ref valeur, value);
    }

    public TitleControl()
    {
        valeur = string.Empty;
    }
}
