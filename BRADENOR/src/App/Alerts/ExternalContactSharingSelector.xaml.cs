/*
 * Builds a recipient-sharing popup entirely in code: a grey overlay holding a popup with a search
 * AutoCompleteBox, a DataGrid of recipients with status icons, a mode ComboBox and a toggle, plus
 * cancel, action and secondary buttons wired to view-model commands through event-trigger
 * behaviours. InitializeComponent creates every control, registers the named ones in one NameScope
 * that all bindings resolve through, and completes that scope last. Picking a suggestion sets its
 * CanOpen and sends a ContactPermissionHolder on the message bus. Pointer handlers on suggestion
 * rows keep _requestedCancellationFor on the hovered contact, so a click that lands below the text
 * box still selects it.
 */
using System;
using System.Globalization;
using App.Configuration;
using App.Localization2;
using App.Providers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using Avalonia.Threading;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using Core;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using Splat;

namespace App.Alerts;

public class ContactPermissionView2 : UserControl
{
    private IMessageBus _messageBus = null!;
    private Popup recipientsPopup = null!;
    private Image statusImage = null!;
    private Button cancelButton = null!;
    private AutoCompleteBox recipientsBox = null!;
    private Button actionButton = null!;
    private Button secondaryButton = null!;
    private INameScope? _nameScope;

    /// <summary>
    /// Holds the suggestion row the pointer is over. It is set on PointerEntered and cleared on
    /// PointerExited, on dropdown close, and after a click below the box consumes it.
    /// </summary>
    private ContactFilePermission? _requestedCancellationFor = null;
    
    public ContactPermissionView2()
    {
        this.InitializeComponent();
        // Resolved once from the Splat locator and used by TriggeredTheSelectionChanged; the
        // null-forgiving operator means a missing registration only fails when a selection is
        // sent.
        _messageBus = Locator.Current.GetService<IMessageBus>()!;
        
        // Looks up the control by the same key InitializeComponent registered recipientsBox under,
        // so this lookup works only after InitializeComponent has completed the name scope.
        var autoCompleteBox = this.FindControl<AutoCompleteBox>(StringTable.gC());
        if (autoCompleteBox != null)
        {
            // Tunnel routing with handledEventsToo lets this handler see the press before the
            // dropdown's own children handle it, and even if they mark it handled.
            autoCompleteBox.AddHandler(
               InputElement.PointerPressedEvent,
               (s, e) =>
               {
                   // Check if the user clicked on a phantom row while the dropdown is open
                   if (autoCompleteBox.IsDropDownOpen && _requestedCancellationFor != null)
                   {
                       // The position is relative to the box itself, so any Y greater than its
                       // height lies in the open dropdown area, e.g. Y = 40 on a box 32 high.
                       var pos = e.GetPosition(autoCompleteBox);
                       // If they clicked below the TextBox, they hit a phantom item
                       if (pos.Y > autoCompleteBox.Bounds.Height)
                       {
                           // Manually select the item so the rest of the flow works
                           autoCompleteBox.SelectedItem = _requestedCancellationFor;
                           
                           // Clearing before the next press stops one hover from selecting the
                           // same contact twice.
                           _requestedCancellationFor = null; // Clear it
                           e.Handled = true; // Stop the click from falling through
                           
                           // Reset is queued on the UI thread so the SelectionChanged for the pick
                           // runs first; the later change to null is skipped by the null check in
                           // TriggeredTheSelectionChanged, leaving the box empty for the next
                           // pick.
                           Dispatcher.UIThread.InvokeAsync(() => autoCompleteBox.SelectedItem = null);
                       }
                   }
               },
               RoutingStrategies.Tunnel,
               handledEventsToo: true);
            // Closing the dropdown without a pointer exit would otherwise leave a stale hovered
            // contact.
            autoCompleteBox.DropDownClosed += Then;
        }
    }

    /// <summary>
    /// _nameScope is assigned before any CreateBinding call, because each binding captures it in a
    /// weak reference. The overlay's visibility and the popup's IsOpen bind to the same path, so
    /// both show together. Layout rows are header, search, permissions, a star row that takes spare
    /// height, then the footer. The secondary button's IsEnabled and the hint's visibility share
    /// one path. Every Register call must come before nameScope.Complete at the end.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        _nameScope = nameScope;

        var overlay = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFF7F7F7F),
            Opacity = 0.5
        };
        var overlayVisibility = CreateBinding(StringTable.gF());
        overlayVisibility.FallbackValue = StringTable.gf();
        overlay.Bind(Visual.IsVisibleProperty, overlayVisibility);
        Content = overlay;

        recipientsPopup = new Popup
        {
            Name = StringTable.gc(),
            Placement = PlacementMode.AnchorAndGravity,
            VerticalOffset = -50
        };
        nameScope.Register(StringTable.gc(), recipientsPopup);
        recipientsPopup.Bind(Popup.IsOpenProperty, CreateBinding(StringTable.gF()));
        overlay.Child = recipientsPopup;

        var frame = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            BorderBrush = new ImmutableSolidColorBrush(0xFF808080),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(20, 10, 20, 10),
            CornerRadius = new CornerRadius(3),
            Width = 600
        };
        recipientsPopup.Child = frame;

        var layout = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,Auto,*,Auto") };
        frame.Child = layout;

        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("20,Auto,*") };
        Grid.SetRow(header, 0);
        var headerStyle = new Style(x => x.OfType<TextBlock>().Class(StringTable.j()));
        headerStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
        headerStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
        headerStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(0, 10, 0, 10)));
        headerStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(0, 0, 0, 5)));
        headerStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 20d));
        header.Styles.Add(headerStyle);
        layout.Children.Add(header);

        statusImage = new Image
        {
            Source = LoadSvg(StringTable.gG()),
            Name = StringTable.H(),
            Width = 25,
            Height = 25,
            Margin = new Thickness(0, 0, 10, 0)
        };
        nameScope.Register(StringTable.H(), statusImage);
        header.Children.Add(statusImage);

        var title = new TextBlock();
        title.Classes.Add(StringTable.j());
        Grid.SetColumn(title, 1);
        title.Bind(TextBlock.TextProperty, CreateBinding(StringTable.gg()));
        header.Children.Add(title);

        cancelButton = new Button
        {
            Name = StringTable.gD(),
            Foreground = new ImmutableSolidColorBrush(0xFF808080),
            IsCancel = true,
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            HorizontalAlignment = HorizontalAlignment.Right
        };
        nameScope.Register(StringTable.gD(), cancelButton);
        Grid.SetColumn(cancelButton, 2);
        AttachCommandTrigger(cancelButton, StringTable.gH(), StringTable.bu(), StringTable.gh());
        cancelButton.Content = new Image { Source = LoadSvg(StringTable.l()), Width = 18 };
        header.Children.Add(cancelButton);

        var searchFrame = new Border
        {
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(5),
            Margin = new Thickness(0, 10, 0, 10)
        };
        Grid.SetRow(searchFrame, 1);
        searchFrame.Bind(Border.BorderBrushProperty, new DynamicResourceExtension(StringTable.c()));
        layout.Children.Add(searchFrame);

        var searchGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        searchFrame.Child = searchGrid;

        recipientsBox = new AutoCompleteBox
        {
            Name = StringTable.gC(),
            Watermark = LocalizedStrings.aV(),
            FilterMode = AutoCompleteFilterMode.Contains,
            BorderThickness = new Thickness(0),
            ItemTemplate = new FuncDataTemplate(_ => true, (_, _) => BuildRowContent())
        };
        Grid.SetColumn(recipientsBox, 0);
        recipientsBox.Bind(AutoCompleteBox.ItemsSourceProperty, CreateBinding(StringTable.gI()));
        nameScope.Register(StringTable.gC(), recipientsBox);
        recipientsBox.Bind(TemplatedControl.BackgroundProperty, new DynamicResourceExtension(StringTable.gi()));
        recipientsBox.SelectionChanged += TriggeredTheSelectionChanged;
        recipientsBox.GotFocus += HandlerForGotFocus;
        recipientsBox.Bind(AutoCompleteBox.TextProperty, CreateBinding(StringTable.gJ()));
        searchGrid.Children.Add(recipientsBox);

        var searchIcon = new Image
        {
            Source = LoadSvg(StringTable.gj()),
            Width = 20,
            Height = 20,
            Margin = new Thickness(5, 0, 5, 0)
        };
        Grid.SetColumn(searchIcon, 1);
        searchGrid.Children.Add(searchIcon);

        var permissions = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,*,Auto,*"),
            ColumnDefinitions = new ColumnDefinitions("*,*,*"),
            Margin = new Thickness(0)
        };
        Grid.SetRow(permissions, 2);
        var columnHeaderStyle = new Style(x => x.OfType<TextBlock>().Class(StringTable.gK()));
        columnHeaderStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
        columnHeaderStyle.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
        columnHeaderStyle.Setters.Add(new Setter(TextBlock.FontSizeProperty, 17d));
        columnHeaderStyle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(0)));
        permissions.Styles.Add(columnHeaderStyle);
        layout.Children.Add(permissions);

        var recipientHeader = new TextBlock
        {
            Text = LocalizedStrings.X(),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        Grid.SetRow(recipientHeader, 0);
        Grid.SetColumnSpan(recipientHeader, 1);
        Grid.SetColumn(recipientHeader, 0);
        recipientHeader.Classes.Add(StringTable.gK());
        permissions.Children.Add(recipientHeader);

        var accessHeader = new TextBlock
        {
            Text = LocalizedStrings.Cb(),
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Grid.SetRow(accessHeader, 0);
        Grid.SetColumnSpan(accessHeader, 1);
        Grid.SetColumn(accessHeader, 2);
        accessHeader.Classes.Add(StringTable.gK());
        permissions.Children.Add(accessHeader);

        var recipientsGrid = new DataGrid
        {
            HeadersVisibility = DataGridHeadersVisibility.None,
            CanUserSortColumns = false,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Center,
            IsVisible = true,
            MinHeight = 180,
            MaxHeight = 100
        };
        recipientsGrid.Bind(DataGrid.ItemsSourceProperty, CreateBinding(StringTable.gk()));
        Grid.SetRow(recipientsGrid, 1);
        Grid.SetColumnSpan(recipientsGrid, 3);
        Grid.SetColumn(recipientsGrid, 0);
        recipientsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Width = ParseColumnWidth(StringTable.gL()),
            CellTemplate = new FuncDataTemplate(_ => true, (_, _) => BuildStatusCell())
        });
        recipientsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Width = ParseColumnWidth(StringTable.Gn()),
            CellTemplate = new FuncDataTemplate(_ => true, (_, _) => BuildModeComboBox())
        });
        recipientsGrid.Columns.Add(new DataGridTemplateColumn
        {
            Width = ParseColumnWidth(StringTable.gL()),
            CellTemplate = new FuncDataTemplate(_ => true, (_, _) => BuildToggleSwitch())
        });
        permissions.Children.Add(recipientsGrid);

        var footer = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,Auto"),
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Grid.SetRow(footer, 4);
        layout.Children.Add(footer);

        var hint = new TextBlock
        {
            Text = StringTable.gl(),
            FontStyle = FontStyle.Italic,
            Foreground = new ImmutableSolidColorBrush(0xFF374151),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 11, 200, 0)
        };
        hint.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.gM()));
        footer.Children.Add(hint);

        actionButton = new Button
        {
            Name = StringTable.gd(),
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF),
            HorizontalAlignment = HorizontalAlignment.Right,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Width = 100,
            Margin = new Thickness(0, 10, 0, 0),
            Content = LocalizedStrings.ag()
        };
        Grid.SetColumn(actionButton, 1);
        nameScope.Register(StringTable.gd(), actionButton);
        AttachCommandTrigger(actionButton, StringTable.gm(), StringTable.bu(), StringTable.gh());
        footer.Children.Add(actionButton);

        secondaryButton = new Button
        {
            Name = StringTable.gE(),
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Grid.SetColumn(secondaryButton, 2);
        nameScope.Register(StringTable.gE(), secondaryButton);
        secondaryButton.Bind(TemplatedControl.BackgroundProperty, new DynamicResourceExtension(StringTable.fD()));
        secondaryButton.Bind(InputElement.IsEnabledProperty, CreateBinding(StringTable.gM()));
        AttachCommandTrigger(secondaryButton, StringTable.gN(), StringTable.ee(), null);
        var secondaryContent = new StackPanel { Orientation = Orientation.Horizontal };
        secondaryContent.Children.Add(new Image
        {
            Source = LoadSvg(StringTable.gn()),
            Width = 13,
            Height = 13
        });
        secondaryContent.Children.Add(new TextBlock
        {
            Text = LocalizedStrings.DT(),
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 5, 0),
            Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF)
        });
        secondaryButton.Content = new ContentControl { Content = secondaryContent };
        footer.Children.Add(secondaryButton);

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    #region Templates

    private Control BuildRowContent()
    {
        // The fully transparent background, rather than none, makes the whole row hit-testable, so
        // PointerEntered and PointerExited fire over empty space too.
        var row = new Grid
        {
            Margin = new Thickness(0, 5, 3, 5),
            RowDefinitions = new RowDefinitions("Auto,18"),
            VerticalAlignment = VerticalAlignment.Center,
            Background = new ImmutableSolidColorBrush(0x00FFFFFF)
        };
        // These hover handlers are how the constructor's click handler knows which contact sits
        // under a click below the box.
        row.PointerEntered += TriggerTheCancelationRequest;
        row.PointerExited += PointerStoppedEvent;

        var name = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Margin = new Thickness(0)
        };
        name.Bind(TextBlock.TextProperty, CreateBinding(StringTable.kR()));
        row.Children.Add(name);

        var detail = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            FontSize = 9,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        Grid.SetColumn(detail, 1);
        Grid.SetRow(detail, 1);
        detail.Bind(TextBlock.TextProperty, CreateBinding(StringTable.Cz()));
        detail.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension(StringTable.jF()));
        row.Children.Add(detail);

        return row;
    }

    /// <summary>
    /// Each indicator's visibility comes from its own bound flag, so a row shows any mix of the
    /// three icons beside the name and detail lines.
    /// </summary>
    private Control BuildStatusCell()
    {
        var cell = new Grid
        {
            Margin = new Thickness(0, 5, 3, 5),
            RowDefinitions = new RowDefinitions("Auto,18"),
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            VerticalAlignment = VerticalAlignment.Center
        };

        var name = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Margin = new Thickness(0)
        };
        Grid.SetColumn(name, 0);
        name.Bind(TextBlock.TextProperty, CreateBinding(StringTable.kR()));
        cell.Children.Add(name);

        var detail = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            FontSize = 9,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        Grid.SetColumn(detail, 0);
        Grid.SetRow(detail, 1);
        detail.Bind(TextBlock.TextProperty, CreateBinding(StringTable.Cz()));
        detail.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension(StringTable.jF()));
        cell.Children.Add(detail);

        var indicators = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(10, 10, 0, 0)
        };
        Grid.SetColumn(indicators, 1);
        cell.Children.Add(indicators);

        var firstIndicator = new Image
        {
            Source = LoadBitmap(StringTable.kr()),
            Width = 12,
            Height = 8
        };
        firstIndicator.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.kS()));
        ToolTip.SetTip(firstIndicator, new TextBlock { Text = LocalizedStrings.Dn() });
        indicators.Children.Add(firstIndicator);

        var secondIndicator = new Image
        {
            Source = LoadBitmap(StringTable.ks()),
            Width = 16,
            Height = 16
        };
        secondIndicator.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.kT()));
        ToolTip.SetTip(secondIndicator, new TextBlock { Text = LocalizedStrings.DO() });
        indicators.Children.Add(secondIndicator);

        var thirdIndicator = new Image
        {
            Source = LoadSvg(StringTable.kt()),
            Width = 14,
            Height = 14
        };
        thirdIndicator.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.kU()));
        ToolTip.SetTip(thirdIndicator, new TextBlock { Text = LocalizedStrings.DN() });
        indicators.Children.Add(thirdIndicator);

        return cell;
    }

    /// <summary>
    /// Each cell gets a new ComboBox with the same three fixed items; no binding ties its selection
    /// to the row item.
    /// </summary>
    private Control BuildModeComboBox()
    {
        var modeBox = new ComboBox
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Width = 150,
            Margin = new Thickness(0, 5, 0, 5),
            BorderBrush = new ImmutableSolidColorBrush(0x66FFFFFF),
            BorderThickness = new Thickness(0)
        };
        // Any selection change triggers the delayed modification check in TheGotFocus.
        modeBox.SelectionChanged += TheGotFocus;
        modeBox.IsVisible = false;
        modeBox.Items.Add(new ComboBoxItem { Content = LocalizedStrings.cr() });
        modeBox.Items.Add(new ComboBoxItem { Content = LocalizedStrings.Bl() });
        modeBox.Items.Add(new ComboBoxItem { Content = LocalizedStrings.az() });
        return modeBox;
    }

    private Control BuildToggleSwitch()
    {
        var toggle = new ToggleSwitch();

        // TwoWay writes the toggle state back to the row item, and the same path also drives the
        // first status icon in BuildStatusCell.
        var checkedBinding = CreateBinding(StringTable.kS());
        checkedBinding.Mode = BindingMode.TwoWay;
        toggle.Bind(ToggleButton.IsCheckedProperty, checkedBinding);
        toggle.Bind(Visual.IsVisibleProperty, CreateBinding(StringTable.ku()));
        toggle.HorizontalAlignment = HorizontalAlignment.Center;
        toggle.VerticalAlignment = VerticalAlignment.Center;
        toggle.Margin = new Thickness(5, 0, 0, 0);
        toggle.OnContent = new ContentPresenter { Content = StringTable.aI() };
        toggle.OffContent = new ContentPresenter { Content = StringTable.aI() };

        var trigger = new EventTriggerBehavior { EventName = StringTable.K() };
        var action = new InvokeCommandAction();
        var commandBinding = CreateBinding(StringTable.kV());
        // The command is resolved on the ancestor DataGrid's DataContext rather than on the row
        // item, while the empty Binding below passes the row item itself as the parameter.
        commandBinding.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
        {
            AncestorType = typeof(DataGrid)
        };
        action.Bind(InvokeCommandAction.CommandProperty, commandBinding);
        action.Bind(InvokeCommandAction.CommandParameterProperty, new Binding());
        trigger.Actions.Add(action);
        Interaction.GetBehaviors(toggle).Add(trigger);

        return toggle;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Carrying the name scope lets paths that refer to named elements resolve against the controls
    /// registered in InitializeComponent.
    /// </summary>
    private Binding CreateBinding(string path)
    {
        return new Binding(path) { NameScope = new WeakReference<INameScope?>(_nameScope) };
    }

    /// <summary>
    /// Attaches an event trigger whose source, command and optional parameter all come from
    /// bindings. With a null parameterPath no parameter binding is made, so the command receives
    /// the action's default parameter, as for the secondary button.
    /// </summary>
    private void AttachCommandTrigger(Control target, string sourcePath, string commandPath, string? parameterPath)
    {
        var trigger = new EventTriggerBehavior { EventName = StringTable.K() };
        trigger.Bind(EventTriggerBehavior.SourceObjectProperty, CreateBinding(sourcePath));
        var action = new InvokeCommandAction();
        action.Bind(InvokeCommandAction.CommandProperty, CreateBinding(commandPath));
        if (parameterPath != null)
        {
            action.Bind(InvokeCommandAction.CommandParameterProperty, CreateBinding(parameterPath));
        }
        trigger.Actions.Add(action);
        Interaction.GetBehaviors(target).Add(trigger);
    }

    /// <summary>
    /// The path resolves relative to the fixed base URI from StringTable.ge, as in LoadBitmap.
    /// </summary>
    private static IImage LoadSvg(string path)
    {
        return new SvgImage { Source = SvgSource.Load(path, new Uri(StringTable.ge())) };
    }

    private static IImage LoadBitmap(string path)
    {
        return new Bitmap(AssetLoader.Open(new Uri(path, UriKind.RelativeOrAbsolute), new Uri(StringTable.ge())));
    }

    /// <summary>
    /// The invariant culture makes numeric widths parse the same in every locale; a string the
    /// converter rejects throws here during construction.
    /// </summary>
    private static DataGridLength ParseColumnWidth(string value)
    {
        return (DataGridLength)new DataGridLengthConverter().ConvertFrom(null, CultureInfo.InvariantCulture, value)!;
    }

    #endregion
    
    #region Events

    /// <summary>
    /// Marks the selected contact as openable and sends it over the message bus
    /// </summary>
    private void TriggeredTheSelectionChanged(object? source, SelectionChangedEventArgs e)
    {
        // A null SelectedItem, as after the deferred reset, casts to null and is skipped.
        var contact = (ContactFilePermission) ((AutoCompleteBox)source!).SelectedItem!;
        if(contact != null)
        {
            contact.CanOpen = true;
            _messageBus.Send(new ContactPermissionHolder(contact));
        }
    }

    private void HandlerForGotFocus(object? sender, GotFocusEventArgs e)
    {
        // The box's DataContext must be an EncryptForViewModel; any other type makes this cast
        // throw on focus.
        var vm = (EncryptForViewModel) ((AutoCompleteBox)sender!).DataContext!;
        vm.populateTempAddableContacts();
    }

    /// <summary>
    /// Runs on ComboBox selection changes, not focus. The check only happens when the control's own
    /// DataContext is a PopupRecipientsViewModel.
    /// </summary>
    private async void TheGotFocus(object? sender, SelectionChangedEventArgs e)
    {
        var vm = this.DataContext;
        if (vm is PopupRecipientsViewModel viewModel)
        {
            // The half-second wait lets the selection settle before CheckModifications reads
            // state; as an async void handler, an exception from that call is not returned to the
            // caller.
            await Task.Delay(500);
            viewModel.CheckModifications();
        }
    }

    /// <summary>
    /// Rows whose DataContext is not a ContactFilePermission leave the previous value unchanged.
    /// </summary>
    private void TriggerTheCancelationRequest(object e, PointerEventArgs f)
    {
        var test = ((Grid)e).DataContext as ContactFilePermission;
        if (test != null)
        {
            _requestedCancellationFor = test;
        }
    }

    private void PointerStoppedEvent(object? e, PointerEventArgs f)
    {
        _requestedCancellationFor = null;
    }

    private void Then(object? s, EventArgs e)
    {
        _requestedCancellationFor = null;
    }
    #endregion
}
