/*
 * Builds a password-change dialog entirely in code, with no markup, as a ReactiveUserControl whose
 * Content is an always-open Popup. Three password boxes, an error line and two buttons are stacked
 * inside it. Each of them is wired by path-only bindings, which resolve against the inherited
 * DataContext, so text, validity colouring, error visibility and button commands all come from the
 * view model. The constructor must run InitializeComponent before the view is shown, or Content
 * stays empty.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using App.Configuration;
using App.Localization2;
using BRADENOR.Converters;
using BRADENOR.ViewModels;

namespace App.Alerts;

public class ChangePasswordPopupView : ReactiveUserControl<ChangePasswordPopupViewModel>
{
    public ChangePasswordPopupView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips BuildLayout entirely, leaving the control with no Content and no
    /// registered converters.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            BuildLayout();
        }
    }

    private void BuildLayout()
    {
        // Each converter is created once and used twice: it is registered in Resources under a
        // StringTable key, and the same instance is passed straight into the bindings below.
        var errorColorConverter = new ErrorColorConverter();
        var nullOrEmptyToBoolConverter = new NullOrEmptyToBoolConverter();
        Resources.Add(StringTable.Gm(), errorColorConverter);
        Resources.Add(StringTable.GN(), nullOrEmptyToBoolConverter);

        // IsOpen is set at construction, so the popup shows as soon as this view is built, shifted
        // 40 units up from its placement.
        var popup = new Popup
        {
            Width = 420,
            MinHeight = 300,
            IsOpen = true,
            PlacementMode = PlacementMode.AnchorAndGravity,
            VerticalOffset = -40
        };
        Content = popup;

        var border = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            CornerRadius = new CornerRadius(6, 6, 6, 6),
            Padding = new Thickness(20, 20, 20, 20),
            BorderBrush = new ImmutableSolidColorBrush(0xFF000000),
            BorderThickness = new Thickness(1, 1, 1, 1)
        };
        popup.Child = border;

        var panel = new StackPanel { Spacing = 12 };
        border.Child = panel;

        panel.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.CP(),
            FontSize = 18,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 0, 0, 10)
        });

        panel.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.cD(),
            FontWeight = FontWeight.SemiBold
        });
        panel.Children.Add(CreatePasswordBox(LocalizedStrings.cD(), StringTable.@do()));

        panel.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.Cr(),
            FontWeight = FontWeight.SemiBold
        });
        var newPasswordBox = CreatePasswordBox(LocalizedStrings.Cr(), StringTable.dd());
        newPasswordBox.Styles.Add(CreateValidityStyle(StringTable.Go(), errorColorConverter));
        panel.Children.Add(newPasswordBox);

        panel.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.aP(),
            FontWeight = FontWeight.SemiBold
        });
        var confirmPasswordBox = CreatePasswordBox(LocalizedStrings.Cr(), StringTable.CD());
        confirmPasswordBox.Styles.Add(CreateValidityStyle(StringTable.Go(), errorColorConverter));
        panel.Children.Add(confirmPasswordBox);

        var errorText = new TextBlock { Margin = new Thickness(5, 0, 0, 5) };
        // The text and IsVisible bindings share one path, so the line appears or hides together
        // with its message as the view model changes it.
        errorText.Bind(TextBlock.TextProperty, new Binding(StringTable.GP()));
        // The brush is looked up as a resource through the control's resource tree and follows
        // later changes to that resource.
        errorText.Bind(TextBlock.ForegroundProperty, errorText.GetResourceObservable(StringTable.Gp()));
        errorText.Bind(Visual.IsVisibleProperty, new Binding(StringTable.GP()) { Converter = nullOrEmptyToBoolConverter });
        panel.Children.Add(errorText);

        var buttonPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 15,
            Margin = new Thickness(0, 15, 0, 0)
        };
        panel.Children.Add(buttonPanel);

        buttonPanel.Children.Add(CreateButton(LocalizedStrings.ag(), StringTable.GQ()));
        buttonPanel.Children.Add(CreateButton(LocalizedStrings.DT(), StringTable.Gq()));
    }

    /// <summary>
    /// char.Parse throws a FormatException unless the StringTable value is exactly one character
    /// long.
    /// </summary>
    private static TextBox CreatePasswordBox(string watermark, string textPath)
    {
        var textBox = new TextBox
        {
            PasswordChar = char.Parse(StringTable.Gn()),
            Watermark = watermark
        };
        textBox.Bind(TextBox.TextProperty, new Binding(textPath));
        textBox.Classes.Add(StringTable.GO());
        return textBox;
    }

    /// <summary>
    /// The selector matches TextBox, and the style is added to the box's own Styles, so it applies
    /// to that box itself. Both password boxes bind to the same validity path, so they are coloured
    /// together.
    /// </summary>
    private static Style CreateValidityStyle(string validityPath, IValueConverter converter)
    {
        var style = new Style(x => x.OfType<TextBox>());
        style.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, new Binding(validityPath) { Converter = converter }));
        return style;
    }

    /// <summary>
    /// The Command binding resolves by path at runtime. If the path is missing on the DataContext,
    /// the button simply has no command.
    /// </summary>
    private static Button CreateButton(string content, string commandPath)
    {
        var button = new Button
        {
            Content = content,
            Width = 120,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        button.Classes.Add(StringTable.C());
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }
}
