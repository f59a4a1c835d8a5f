/*
 * Builds a popup in code: an overlay whose visibility and the popup's open state follow one bound
 * property, holding a card with four stacked step grids. Each grid's visibility comes from a
 * shared step converter with its own parameter. Each step has a title, a message and a button that
 * runs a bound command through an event-trigger behavior. All bindings and named controls go
 * through one private name scope, which is completed at the end of InitializeComponent. The view
 * model is taken from the Splat locator after the tree is built.
 */
#pragma warning disable CS0219, IDE0017
using System;
using System.Linq;
using App.Configuration;
using App.Localization2;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using BRADENOR.Converters;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace App.Alerts;

public class BridgeClientPopup : UserControl
{
    internal Popup ClientPopup;
    internal TextBox InputTextBox;
    internal Button PrimaryButton;
    internal Button SecondaryButton;
    internal Button TertiaryButton;
    internal Button QuaternaryButton;

    private readonly NameScope _nameScope = new NameScope();
    /// <summary>
    /// Created once in InitializeComponent and shared by every step grid's visibility binding, so
    /// it must exist before CreateStepGrid runs.
    /// </summary>
    private IValueConverter _stepConverter;

    public BridgeClientPopup()
    {
        this.InitializeComponent();
        // Set only after InitializeComponent, so the bindings built there have no source until
        // this assignment.
        DataContext = Locator.Current.GetService<IBridgeClientPopupViewModel>();
    }

    private void InitializeComponent()
    {
        NameScope.SetNameScope(this, _nameScope);

        _stepConverter = new BridgeStepConverter();
        Resources.Add(StringTable.fS(), _stepConverter);

        var overlay = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFF7F7F7F),
            Opacity = 0.5
        };
        overlay.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.fs()));
        Content = overlay;

        ClientPopup = new Popup
        {
            Name = StringTable.br(),
            Width = 400,
            Height = 250,
            Placement = PlacementMode.AnchorAndGravity,
            VerticalOffset = -50
        };
        _nameScope.Register(StringTable.br(), ClientPopup);
        ClientPopup.Bind(Popup.IsOpenProperty, CreateBinding(StringTable.fs()));
        overlay.Child = ClientPopup;

        var card = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            BorderBrush = new ImmutableSolidColorBrush(0xFF808080),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(20, 10),
            CornerRadius = new CornerRadius(3)
        };
        Canvas.SetTop(card, 20);
        ClientPopup.Child = card;

        var steps = new Grid { ColumnDefinitions = new ColumnDefinitions("*") };
        card.Child = steps;

        var inputStep = CreateStepGrid(StringTable.ft());
        inputStep.Children.Add(CreateTitle());
        var inputMessage = CreateMessage();
        inputMessage.Text = LocalizedStrings.aE();
        inputStep.Children.Add(inputMessage);
        InputTextBox = new TextBox
        {
            Name = StringTable.fp(),
            Watermark = LocalizedStrings.Bm()
        };
        Grid.SetRow(InputTextBox, 2);
        Grid.SetColumn(InputTextBox, 0);
        _nameScope.Register(StringTable.fp(), InputTextBox);
        InputTextBox.Bind(TextBox.TextProperty, CreateBinding(StringTable.fU()));
        inputStep.Children.Add(InputTextBox);
        PrimaryButton = CreateStepButton(StringTable.I(), StringTable.fj(), 3, 35, StringTable.n(), StringTable.fu());
        inputStep.Children.Add(PrimaryButton);
        steps.Children.Add(inputStep);

        var confirmStep = CreateStepGrid(StringTable.fV());
        confirmStep.Children.Add(CreateTitle());
        var confirmMessage = CreateMessage();
        confirmMessage.Text = LocalizedStrings.DV();
        confirmStep.Children.Add(confirmMessage);
        SecondaryButton = CreateStepButton(StringTable.fQ(), LocalizedStrings.ag(), 3, 15, StringTable.fv(), StringTable.fW());
        confirmStep.Children.Add(SecondaryButton);
        steps.Children.Add(confirmStep);

        var statusStep = CreateStepGrid(StringTable.fw());
        statusStep.Children.Add(CreateTitle());
        var statusMessage = CreateMessage();
        var statusBinding = CreateBinding(StringTable.fX());
        statusBinding.StringFormat = LocalizedStrings.an();
        statusMessage.Bind(TextBlock.TextProperty, statusBinding);
        statusStep.Children.Add(statusMessage);
        TertiaryButton = CreateStepButton(StringTable.fq(), LocalizedStrings.ag(), 3, 15, StringTable.fx(), StringTable.fY());
        statusStep.Children.Add(TertiaryButton);
        steps.Children.Add(statusStep);

        var finalStep = CreateStepGrid(StringTable.fy());
        finalStep.Children.Add(CreateTitle());
        var finalMessage = CreateMessage();
        finalMessage.Text = LocalizedStrings.Bw();
        finalStep.Children.Add(finalMessage);
        QuaternaryButton = CreateStepButton(StringTable.fR(), LocalizedStrings.ag(), 2, 15, StringTable.fZ(), StringTable.fY());
        finalStep.Children.Add(QuaternaryButton);
        steps.Children.Add(finalStep);

        _nameScope.Complete();
    }

    private Binding CreateBinding(string path)
    {
        // Points each binding at this control's own name scope, held weakly, so name lookups
        // resolve against the controls registered here.
        return new Binding(path) { NameScope = new WeakReference<INameScope>(_nameScope) };
    }

    private Grid CreateStepGrid(string stepParameter)
    {
        var grid = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto") };

        var visibility = CreateBinding(StringTable.fT());
        visibility.Converter = _stepConverter;
        visibility.ConverterParameter = stepParameter;
        grid.Bind(Visual.IsVisibleProperty, visibility);
        // Every step grid sits in row 0 of the single-column steps grid, so they overlap and only
        // their visibility tells them apart.
        Grid.SetRow(grid, 0);

        var titleStyle = new Style(x => x.OfType<TextBlock>().Class(StringTable.j()));
        titleStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
        titleStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
        titleStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(0, 10)));
        titleStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 20d));
        // A dynamic resource, so the title colour follows resource changes at runtime.
        titleStyle.Setters.Add(new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension(StringTable.fD())));
        grid.Styles.Add(titleStyle);

        return grid;
    }

    private static TextBlock CreateTitle()
    {
        var title = new TextBlock { Text = LocalizedStrings.ad() };
        title.Classes.Add(StringTable.j());
        Grid.SetRow(title, 0);
        return title;
    }

    private static TextBlock CreateMessage()
    {
        var message = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetRow(message, 1);
        return message;
    }

    private Button CreateStepButton(string name, string content, int row, double topMargin, string sourcePath, string commandPath)
    {
        var button = new Button
        {
            Name = name,
            Content = content,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, topMargin, 0, 0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Width = 265
        };
        button.Classes.Add(StringTable.C());
        Grid.SetRow(button, row);
        _nameScope.Register(name, button);

        // The behavior listens for this event on the object bound from sourcePath and, when it
        // fires, invokes the command bound from commandPath.
        var trigger = new EventTriggerBehavior { EventName = StringTable.K() };
        trigger.Bind(EventTriggerBehavior.SourceObjectProperty, CreateBinding(sourcePath));
        var invoke = new InvokeCommandAction();
        invoke.Bind(InvokeCommandAction.CommandProperty, CreateBinding(commandPath));
        trigger.Actions.Add(invoke);
        Interaction.GetBehaviors(button).Add(trigger);

        return button;
    }
}
