/*
 * Behavior that links a two-way bindable Text property to its TextBox. A change to Text is copied
 * into the box. When the box loses focus, its text is normalized by PathValidator and written back
 * into Text, which copies it into the box again. If normalization fails, StringTable's default
 * value is used instead.
 */
using System;
using App.Localization2;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Core;

namespace App.Alerts;

public class TextBoxValueBehavior : Behavior<TextBox>
{
    public static readonly StyledProperty<string> TextProperty =
        AvaloniaProperty.Register<TextBoxValueBehavior, string>(
            StringTable.TextPropertyName(), null, false, BindingMode.TwoWay);

    private readonly PathValidator _pathValidator = new PathValidator();

    static TextBoxValueBehavior()
    {
        TextProperty.Changed.Subscribe(e => ((TextBoxValueBehavior)e.Sender).ApplyText());
    }

    public string Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.LostFocus += OnLostFocus;
        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        AssociatedObject.LostFocus -= OnLostFocus;
        base.OnDetaching();
    }

    private void OnLostFocus(object sender, RoutedEventArgs e)
    {
        if (AssociatedObject == null)
            return;

        string text = AssociatedObject.Text;
        // Null text, and text equal to StringTable's ignored value once trimmed, leave Text
        // untouched.
        if (text != null && text.Trim() != StringTable.IgnoredValue())
        {
            try
            {
                // NormalizePath may rewrite text in place through ref. Any exception it throws is
                // swallowed and replaced by the default value.
                _pathValidator.NormalizePath(ref text);
            }
            catch
            {
                text = StringTable.DefaultValue();
            }
            Text = text;
        }
    }

    private void ApplyText()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Text = Text;
        }
    }
}
