/*
 * Builds a panel entirely in code: a half-transparent gray overlay holding a popup. The overlay's
 * visibility and the popup's open state both come from one multi-value converter, fed by a
 * data-context path and a fixed string. The popup's white card holds a grid of rows (logo, title,
 * text, two command buttons, a link, a notice and a bordered cancel section), with a canvas
 * layered above it that shows a legend while a bound flag is true. Every button and link only
 * binds to commands by path, so the data context must supply them. BuildLayout registers the named
 * controls in a fresh name scope, and InitializeComponent(bool) later looks them up into the
 * fields.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using App.Configuration;
using App.Localization2;
using BRADENOR.Converters;
using SvgControl = Avalonia.Svg.Skia.Svg;

namespace App.Alerts;

public class ImportAccountPopup : UserControl
{
    /// <summary>
    /// Base URI against which the relative SVG paths in LoadSvgImage and CreateIconContent are
    /// resolved.
    /// </summary>
    private static readonly Uri AssetBase = new("avares://SELSAVIA-UI/");

    /// <summary>
    /// These four fields are assigned only by InitializeComponent(bool); the constructor path
    /// leaves them null until that overload runs.
    /// </summary>
    internal Popup? StepPopup;
    internal Button? ConfirmButton;
    internal Button? SkipButton;
    internal Button? CancelButton;

    /// <summary>
    /// Builds the visual tree only; it does not fill the control fields.
    /// </summary>
    public ImportAccountPopup() => InitializeComponent();

    private void InitializeComponent() => BuildLayout();

    /// <summary>
    /// Each lookup succeeds only after BuildLayout has attached and completed the name scope, and
    /// each yields null if no scope is found. The four keys match the names registered in
    /// BuildLayout.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) BuildLayout();
        StepPopup = Avalonia.Controls.NameScopeExtensions.FindNameScope(this) is { } nameScope ? Avalonia.Controls.NameScopeExtensions.Find<Popup>(nameScope, StringTable.HH()) : null;
        ConfirmButton = Avalonia.Controls.NameScopeExtensions.FindNameScope(this) is { } nameScope0 ? Avalonia.Controls.NameScopeExtensions.Find<Button>(nameScope0, StringTable.Hm()) : null;
        SkipButton = Avalonia.Controls.NameScopeExtensions.FindNameScope(this) is { } nameScope1 ? Avalonia.Controls.NameScopeExtensions.Find<Button>(nameScope1, StringTable.bR()) : null;
        CancelButton = Avalonia.Controls.NameScopeExtensions.FindNameScope(this) is { } nameScope2 ? Avalonia.Controls.NameScopeExtensions.Find<Button>(nameScope2, StringTable.Hh()) : null;
    }

    private void BuildLayout()
    {
        // Setting Name on a control built in code does not make it findable, so each named control
        // is also registered here explicitly.
        var nameScope = new NameScope();

        IMultiValueConverter stepConverter = new SaveKeyStepConverter();
        // The converter is stored as a resource and also passed straight to both step bindings
        // below, so one instance serves both.
        Resources.Add(StringTable.gp(), stepConverter);

        var overlay = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFF7F7F7F),
            Opacity = 0.5
        };
        Content = overlay;
        // CreateStepBinding is called again for the popup below, giving two separate MultiBindings
        // that share the converter, so the overlay and the popup follow the same condition.
        overlay.Bind(Visual.IsVisibleProperty, CreateStepBinding(stepConverter));

        var popup = new Popup
        {
            Width = 450,
            MaxHeight = 725,
            MinHeight = 570,
            Name = StringTable.HH()
        };
        overlay.Child = popup;
        nameScope.Register(StringTable.HH(), popup);
        // AnchorAndGravity placement with a -50 vertical offset shifts the popup 50 pixels upward
        // from its default position.
        popup.PlacementMode = PlacementMode.AnchorAndGravity;
        popup.VerticalOffset = -50;
        popup.Bind(Popup.IsOpenProperty, CreateStepBinding(stepConverter));

        var card = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            CornerRadius = new CornerRadius(3, 3, 3, 3)
        };
        popup.Child = card;

        var rootGrid = new Grid();
        card.Child = rootGrid;

        // ZIndex 2 draws this canvas above stepsGrid, even though stepsGrid is added to the same
        // grid cell later (its ZIndex stays at 0).
        var legendCanvas = new Canvas { ZIndex = 2 };
        legendCanvas.Bind(Visual.IsVisibleProperty, new Binding(StringTable.HO()));
        rootGrid.Children.Add(legendCanvas);

        var legendBorder = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            BorderThickness = new Thickness(1, 1, 1, 1),
            Padding = new Thickness(0, 10, 0, 10),
            Width = 450
        };
        BindResource(legendBorder, Border.BorderBrushProperty, StringTable.Ho());
        // The canvas stretches to fill its grid cell, so a bottom offset of 0 pins the legend to
        // the card's bottom edge. Its width of 450 matches the popup width.
        Canvas.SetBottom(legendBorder, 0);
        legendCanvas.Children.Add(legendBorder);

        var legendPanel = new StackPanel { Margin = new Thickness(10, 0, 10, 0) };
        legendBorder.Child = legendPanel;

        // Column 0 is a fixed 20-pixel marker column and column 1 takes the remaining width for
        // the text. Each of the three legend rows pairs one marker with one entry.
        var legendGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto"),
            ColumnDefinitions = new ColumnDefinitions("20,*")
        };
        // This style applies to every TextBlock in the legend grid, including the inline-formatted
        // entries, which gives them wrapping, 13-point text and 5-pixel vertical spacing.
        legendGrid.Styles.Add(new Style(x => x.OfType<TextBlock>())
        {
            Setters =
            {
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                new Setter(TextBlock.FontSizeProperty, 13d),
                new Setter(Layoutable.MarginProperty, new Thickness(0, 5, 0, 5))
            }
        });
        legendPanel.Children.Add(legendGrid);

        AddLegendMarker(legendGrid, StringTable.HP(), 0);
        AddLegendMarker(legendGrid, StringTable.Hp(), 1);
        AddLegendMarker(legendGrid, StringTable.HQ(), 2);
        AddLegendEntry(legendGrid, LocalizedStrings.ar(), LocalizedStrings.aQ(), 0);
        AddLegendEntry(legendGrid, LocalizedStrings.aS(), LocalizedStrings.aq(), 1);
        AddLegendEntry(legendGrid, LocalizedStrings.@as(), LocalizedStrings.aR(), 2);

        var legendLink = new TextBlock
        {
            Text = LocalizedStrings.bp(),
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 10, 0, 10),
            FontSize = 14
        };
        Grid.SetRow(legendLink, 5);
        BindResource(legendLink, TextBlock.ForegroundProperty, StringTable.fE());
        // This link invokes the same command path as legendToggle, because AddCommandTrigger
        // always binds the same path.
        AddCommandTrigger(legendLink);
        legendPanel.Children.Add(legendLink);

        // Fourteen auto-sized rows plus a final star row. The controls below use rows 0 to 7, so
        // the star row absorbs any leftover height.
        var stepsGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,Auto,*")
        };
        // These TextBox styles apply to any TextBox placed in this grid, drawing only a bottom
        // border and removing rounded corners.
        stepsGrid.Styles.Add(new Style(x => x.OfType<TextBox>())
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 380d),
                new Setter(Layoutable.MarginProperty, new Thickness(0, 10, 0, 10)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 1)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0, 0, 0, 0))
            }
        });
        stepsGrid.Styles.Add(new Style(x => x.OfType<TextBox>().Class(StringTable.gR()).Template().OfType<Border>().Name(StringTable.gr()))
        {
            Setters =
            {
                new Setter(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1))
            }
        });
        stepsGrid.Styles.Add(new Style(x => x.OfType<TextBlock>().Class(StringTable.j()))
        {
            Setters =
            {
                new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(Layoutable.MarginProperty, new Thickness(0, 10, 0, 10)),
                new Setter(TextBlock.FontSizeProperty, 20d),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap)
            }
        });
        rootGrid.Children.Add(stepsGrid);

        // No row is set, so this button sits in row 0 together with the logo. Left and top
        // alignment keep it in that cell's corner.
        var dismissButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 0, 0, 0),
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            BorderThickness = new Thickness(0, 0, 0, 0),
            CommandParameter = StringTable.Hr()
        };
        // The dismiss and cancel buttons bind the same command path and differ only in
        // CommandParameter, so the command tells them apart by that value.
        dismissButton.Bind(Button.CommandProperty, new Binding(StringTable.Hj()));
        dismissButton.Content = new Image
        {
            Source = LoadSvgImage(StringTable.HL()),
            Width = 17,
            Height = 17
        };
        stepsGrid.Children.Add(dismissButton);

        var logo = new Image
        {
            Source = LoadSvgImage(StringTable.gS()),
            Height = 50,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 20, 0, 10)
        };
        Grid.SetRow(logo, 0);
        Grid.SetColumn(logo, 0);
        stepsGrid.Children.Add(logo);

        var title = new TextBlock
        {
            Text = LocalizedStrings.d(),
            HorizontalAlignment = HorizontalAlignment.Center,
            FontWeight = FontWeight.Bold,
            FontSize = 18,
            Margin = new Thickness(0, 0, 0, 5)
        };
        Grid.SetRow(title, 1);
        Grid.SetColumn(title, 0);
        BindResource(title, TextBlock.ForegroundProperty, StringTable.fD());
        stepsGrid.Children.Add(title);

        var description = new TextBlock
        {
            Margin = new Thickness(0, 0, 0, 10),
            MaxWidth = 280,
            Text = LocalizedStrings.bx(),
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center
        };
        Grid.SetRow(description, 2);
        Grid.SetColumn(description, 0);
        stepsGrid.Children.Add(description);

        var confirmButton = new Button
        {
            MinWidth = 175,
            Name = StringTable.Hm(),
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 30, 0, 20)
        };
        Grid.SetRow(confirmButton, 3);
        Grid.SetColumn(confirmButton, 0);
        nameScope.Register(StringTable.Hm(), confirmButton);
        confirmButton.Classes.Add(StringTable.C());
        // The same string is used here as a binding path and in CreateStepBinding as a constant
        // source value.
        confirmButton.Bind(Button.CommandProperty, new Binding(StringTable.Hn()));
        confirmButton.Content = CreateIconContent(StringTable.HS(), LocalizedStrings.bY(), 10);
        stepsGrid.Children.Add(confirmButton);

        var skipButton = new Button
        {
            MinWidth = 175,
            Name = StringTable.bR(),
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 0, 0, 20)
        };
        Grid.SetRow(skipButton, 4);
        Grid.SetColumn(skipButton, 0);
        nameScope.Register(StringTable.bR(), skipButton);
        skipButton.Classes.Add(StringTable.C());
        skipButton.Bind(Button.CommandProperty, new Binding(StringTable.Hs()));
        skipButton.Content = CreateIconContent(StringTable.HT(), LocalizedStrings.aD(), 10);
        stepsGrid.Children.Add(skipButton);

        var legendToggle = new TextBlock
        {
            Text = LocalizedStrings.ap(),
            TextDecorations = TextDecorations.Underline,
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 14
        };
        Grid.SetRow(legendToggle, 5);
        BindResource(legendToggle, TextBlock.ForegroundProperty, StringTable.fE());
        // The underlined text behaves like a link: a behavior turns the named event into an
        // invocation of the bound command.
        AddCommandTrigger(legendToggle);
        stepsGrid.Children.Add(legendToggle);

        var notice = new TextBlock
        {
            Text = LocalizedStrings.cg(),
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 14,
            Margin = new Thickness(0, 30, 0, 30)
        };
        Grid.SetRow(notice, 6);
        BindResource(notice, TextBlock.ForegroundProperty, StringTable.Ht());
        stepsGrid.Children.Add(notice);

        // Side margins of 40 pixels inset this section within the 450-pixel card.
        var cancelBorder = new Border
        {
            BorderThickness = new Thickness(1, 1, 1, 1),
            Margin = new Thickness(40, 0, 40, 0),
            Padding = new Thickness(10, 20, 20, 20)
        };
        Grid.SetRow(cancelBorder, 7);
        BindResource(cancelBorder, Border.BorderBrushProperty, StringTable.Ho());
        stepsGrid.Children.Add(cancelBorder);

        var cancelPanel = new StackPanel();
        cancelBorder.Child = cancelPanel;

        cancelPanel.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.E(),
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 14
        });

        var cancelButton = new Button
        {
            Name = StringTable.Hh(),
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 30, 0, 0),
            CommandParameter = StringTable.Bl()
        };
        nameScope.Register(StringTable.Hh(), cancelButton);
        cancelButton.Classes.Add(StringTable.C());
        cancelButton.Bind(Button.CommandProperty, new Binding(StringTable.Hj()));
        cancelButton.Content = CreateIconContent(StringTable.HU(), LocalizedStrings.bu(), 5);
        cancelPanel.Children.Add(cancelButton);

        // The scope is attached to this control before being completed, so the Find calls in
        // InitializeComponent(bool) see every registered name.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// The converter receives two values: the data-context value at the first path and, because the
    /// second binding sets Source, the fixed string itself rather than a path lookup.
    /// </summary>
    private static MultiBinding CreateStepBinding(IMultiValueConverter converter) => new MultiBinding
    {
        Converter = converter,
        Bindings =
        {
            new Binding { Path = StringTable.gQ() },
            new Binding { Source = StringTable.Hn() }
        }
    };

    /// <summary>
    /// GetResourceObservable tracks the resource key up the tree, so the property updates whenever
    /// that resource is added or replaced instead of being read once.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }

    /// <summary>
    /// Each call attaches a new trigger and action to the control. The command is resolved from the
    /// control's data context when the event fires.
    /// </summary>
    private static void AddCommandTrigger(Control target)
    {
        var trigger = new EventTriggerBehavior { EventName = StringTable.Hq() };
        var action = new InvokeCommandAction();
        action.Bind(InvokeCommandAction.CommandProperty, new Binding(StringTable.HR()));
        trigger.Actions.Add(action);
        Interaction.GetBehaviors(target).Add(trigger);
    }

    private static void AddLegendMarker(Grid grid, string text, int row)
    {
        var marker = new TextBlock { Text = text };
        Grid.SetColumn(marker, 0);
        Grid.SetRow(marker, row);
        grid.Children.Add(marker);
    }

    private static void AddLegendEntry(Grid grid, string title, string description, int row)
    {
        // The entry is assembled from inlines: a bold title, a separator string and the plain
        // description, all wrapping as one text block in column 1.
        var entry = new TextBlock();
        Grid.SetColumn(entry, 1);
        Grid.SetRow(entry, row);
        entry.Inlines.Add(new Run(title) { FontWeight = FontWeight.Bold });
        entry.Inlines.Add(StringTable.Q());
        entry.Inlines.Add(new Run(description));
        grid.Children.Add(entry);
    }

    /// <summary>
    /// Builds a horizontal 14x14 icon followed by 14-point text. iconSpacing sets the gap after the
    /// icon: 10 for the confirm and skip buttons, 5 for the cancel button.
    /// </summary>
    private static StackPanel CreateIconContent(string iconPath, string text, double iconSpacing)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal };
        content.Children.Add(new SvgControl(AssetBase)
        {
            Path = iconPath,
            Width = 14,
            Height = 14,
            Margin = new Thickness(0, 0, iconSpacing, 0)
        });
        content.Children.Add(new TextBlock { Text = text, FontSize = 14 });
        return content;
    }

    /// <summary>
    /// SvgSource.Load resolves the relative path against AssetBase, so the paths passed in must
    /// exist under that assembly's resources.
    /// </summary>
    private static SvgImage LoadSvgImage(string path) => new SvgImage { Source = SvgSource.Load(path, AssetBase) };
}
