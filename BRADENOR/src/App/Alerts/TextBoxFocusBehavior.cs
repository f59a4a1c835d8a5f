/*
 * Behavior that reacts to any property change on its control: if the control is an unfocused
 * TextBox, it focuses it and moves the caret past the last character.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace App.Alerts;

public class TextBoxFocusBehavior : Behavior<Control>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PropertyChanged += OnPropertyChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.PropertyChanged -= OnPropertyChanged;
    }

    private void OnPropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (AssociatedObject is TextBox textBox && !textBox.IsFocused)
        {
            textBox.Focus(NavigationMethod.Unspecified, KeyModifiers.None);
            // A null Text puts the caret at 0.
            textBox.CaretIndex = textBox.Text?.Length ?? 0;
        }
    }
}
