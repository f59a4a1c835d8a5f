/*
 * Builds a rename pop-up in code: a fixed-size popup holding a bordered grid with a text input, a
 * cancel button and a submit button. All bindings carry no explicit source, so they resolve
 * against the view's inherited data context, the main window view model. Opening the popup, the
 * entered text and both button actions are driven by that view model through bindings and command
 * behaviors. Every named control is registered in one name scope, which is what lets the public
 * initializer find them afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using App.Alerts;
using App.Configuration;
using App.Localization2;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using BRADENOR.ViewModels;

namespace App.Drives;

public class RenamePopUpView : ReactiveUserControl<MainWindowViewModel>
{
    /// <summary>
    /// These fields are assigned only by the public InitializeComponent overload. The constructor
    /// path leaves them null, so callers must null-check.
    /// </summary>
    internal Popup? InputPopup;
    internal TextBox? InputTextBox;
    internal Button? CancelButton;
    internal Button? SubmitButton;

    public RenamePopUpView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        BuildLayout();
    }

    /// <summary>
    /// Optionally rebuilds the layout, then fills the control fields by name lookup. The lookups
    /// succeed only because BuildLayout registered each control under the same string in the scope
    /// attached to this view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) {
            BuildLayout();
        }
        var nameScope = this.FindNameScope();
        InputPopup = nameScope?.Find<Popup>(StringTable.Jg());
        InputTextBox = nameScope?.Find<TextBox>(StringTable.JH());
        CancelButton = nameScope?.Find<Button>(StringTable.gD());
        SubmitButton = nameScope?.Find<Button>(StringTable.Jh());
    }

    /// <summary>
    /// Creates every control, registers each named one in a fresh name scope, and attaches that
    /// scope to the view only at the end.
    /// </summary>
    private void BuildLayout()
    {
        var nameScope = new NameScope();

        var popup = new Popup
        {
            Width = 400.0,
            Height = 200.0,
            Name = StringTable.Jg(),
            PlacementMode = PlacementMode.AnchorAndGravity,
            VerticalOffset = -50.0
        };
        nameScope.Register(StringTable.Jg(), popup);
        // The popup opens and closes as the bound view-model value changes, so the view model, not
        // this view, controls visibility.
        popup.Bind(Popup.IsOpenProperty, new Binding(StringTable.Ji()));
        Content = popup;

        var border = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            BorderBrush = new ImmutableSolidColorBrush(0xFF808080),
            BorderThickness = new Thickness(1.0),
            Padding = new Thickness(20.0, 10.0, 20.0, 10.0),
            CornerRadius = new CornerRadius(3.0),
            Width = 400.0,
            Height = 150.0
        };
        Canvas.SetTop(border, 20.0);
        popup.Child = border;

        var grid = new Grid();
        // Two equal star columns split the border's inner width in half, so a control spanning
        // both takes the full width.
        grid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
            new ColumnDefinition(new GridLength(1.0, GridUnitType.Star))
        };
        grid.RowDefinitions = new RowDefinitions
        {
            new RowDefinition(new GridLength(0.0, GridUnitType.Auto)),
            new RowDefinition(new GridLength(0.0, GridUnitType.Auto)),
            new RowDefinition(new GridLength(0.0, GridUnitType.Auto))
        };
        border.Child = grid;

        // These setters apply to every TextBox inside the grid, leaving only a 1-pixel bottom
        // underline with square corners.
        var textBoxStyle = new Style(x => x.OfType<TextBox>());
        textBoxStyle.Add(new Setter { Property = Layoutable.WidthProperty, Value = 300.0 });
        textBoxStyle.Add(new Setter { Property = Layoutable.MarginProperty, Value = new Thickness(0.0, 10.0, 0.0, 10.0) });
        textBoxStyle.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = new Thickness(0.0, 0.0, 0.0, 1.0) });
        textBoxStyle.Add(new Setter { Property = TemplatedControl.CornerRadiusProperty, Value = new CornerRadius(0.0) });
        grid.Styles.Add(textBoxStyle);

        // This narrower selector reaches into the TextBox template to a named Border, but only for
        // text boxes carrying the given class.
        var textBoxBorderStyle = new Style(x => x.OfType<TextBox>().Class(StringTable.gR()).Template().OfType<Border>().Name(StringTable.gr()));
        textBoxBorderStyle.Add(new Setter { Property = Border.BorderThicknessProperty, Value = new Thickness(0.0, 0.0, 0.0, 1.0) });
        grid.Styles.Add(textBoxBorderStyle);

        var inputTextBox = new TextBox
        {
            Name = StringTable.JH(),
            Watermark = LocalizedStrings.cv()
        };
        nameScope.Register(StringTable.JH(), inputTextBox);
        // Two-way mode writes edits back to the view model, so the submit command can read the
        // current text.
        inputTextBox.Bind(TextBox.TextProperty, new Binding(StringTable.JJ()) { Mode = BindingMode.TwoWay });
        Grid.SetRow(inputTextBox, 1);
        Grid.SetColumn(inputTextBox, 0);
        Grid.SetColumnSpan(inputTextBox, 2);
        // Attaches the text-box focus behavior to this input.
        Interaction.GetBehaviors(inputTextBox).Add(new TextBoxFocusBehavior());
        grid.Children.Add(inputTextBox);

        // Opaque white background with gray text. IsCancel makes the Escape key press this button.
        var cancelButton = new Button
        {
            Name = StringTable.gD(),
            Foreground = new ImmutableSolidColorBrush(0xFF808080),
            IsCancel = true,
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            HorizontalAlignment = HorizontalAlignment.Right,
            Content = StringTable.Jk()
        };
        nameScope.Register(StringTable.gD(), cancelButton);
        // Row 0, column 1 with right alignment places the button in the top-right corner, above
        // the input in row 1.
        Grid.SetRow(cancelButton, 0);
        Grid.SetColumn(cancelButton, 1);
        // When the named event fires on the bound source object, the action runs the bound command
        // with no parameter.
        var cancelTrigger = new EventTriggerBehavior { EventName = StringTable.K() };
        cancelTrigger.Bind(EventTriggerBehavior.SourceObjectProperty, new Binding(StringTable.Jj()));
        var cancelAction = new InvokeCommandAction();
        cancelAction.Bind(InvokeCommandAction.CommandProperty, new Binding(StringTable.JK()));
        cancelTrigger.Actions.Add(cancelAction);
        Interaction.GetBehaviors(cancelButton).Add(cancelTrigger);
        grid.Children.Add(cancelButton);

        var submitButton = new Button
        {
            Name = StringTable.Jh(),
            Content = LocalizedStrings.cv(),
            Margin = new Thickness(0.0, 15.0, 0.0, 0.0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Width = 265.0
        };
        nameScope.Register(StringTable.Jh(), submitButton);
        // Bound to the same path as the popup's IsOpen, so Enter triggers this button exactly when
        // that value is true.
        submitButton.Bind(Button.IsDefaultProperty, new Binding(StringTable.Ji()));
        submitButton.Classes.Add(StringTable.C());
        Grid.SetRow(submitButton, 3);
        Grid.SetColumn(submitButton, 0);
        Grid.SetColumnSpan(submitButton, 2);
        var submitTrigger = new EventTriggerBehavior { EventName = StringTable.K() };
        submitTrigger.Bind(EventTriggerBehavior.SourceObjectProperty, new Binding(StringTable.JL()));
        var submitAction = new InvokeCommandAction();
        submitAction.Bind(InvokeCommandAction.CommandProperty, new Binding(StringTable.EH()));
        // Unlike cancel, submit also passes a bound command parameter to the command.
        submitAction.Bind(InvokeCommandAction.CommandParameterProperty, new Binding(StringTable.Jl()));
        submitTrigger.Actions.Add(submitAction);
        Interaction.GetBehaviors(submitButton).Add(submitTrigger);
        grid.Children.Add(submitButton);

        // The scope is attached before Complete is called, after all registrations, so the Find
        // calls in InitializeComponent can see every name.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }
}
