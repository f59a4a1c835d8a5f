/*
 * Code-behind for a file list view. It forwards pointer, double-tap and selection events to the
 * ListFileViewModel found in DataContext, and builds the DataGrid template and the per-file cell
 * templates in code. The ListFileTemplates factories find the root ListFileView through the
 * IServiceProvider and look up resources on it, falling back to the application. They also attach
 * the root's OnFileClicked handler to each cell grid, so that double-clicking a cell opens the
 * file. The grid template registers the PART_ controls that the DataGrid looks up by name in the
 * provided name scope.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Svg.Skia;
using BRADENOR.Converters;
using BRADENOR.ViewModels;

namespace BRADENOR.Views;

public partial class ListFileView : UserControl
{
    /// <summary>
    /// Forwards to the base class without adding behaviour.
    /// </summary>
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
    }

    /// <summary>
    /// Forwards to the base class without adding behaviour.
    /// </summary>
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
    }

    /// <summary>
    /// A double click on a file's cell or tile opens it, as a double click on the grid does.
    /// </summary>
    private async void OnFileClicked(object? sender, PointerPressedEventArgs e)
    {
        // Only the second press of a click sequence acts. The grid is looked up by the name
        // FilesGrid instead of using sender, so the view model gets the grid even when the press
        // came from a cell template.
        if (e.ClickCount == 2 && DataContext is ListFileViewModel viewModel)
            await viewModel.DoubleClickAction(this.FindControl<DataGrid>("FilesGrid"));
    }

    /// <summary>
    /// The grid's selection is the selected file; the tiles' selection sets their IsSelected flags.
    /// </summary>
    private void OnFilesSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Selection changes are ignored until the DataContext is a ListFileViewModel.
        if (DataContext is not ListFileViewModel viewModel)
            return;
        // Any sender that is not a DataGrid is passed as a plain object to SyncGridSelection.
        if (sender is DataGrid grid)
            viewModel.SetSelectedFile(grid);
        else
            viewModel.SyncGridSelection(sender);
    }

    private async void OnFilesDoubleTapped(object? sender, TappedEventArgs e)
    {
        // Unlike OnFileClicked, this passes the sender itself to DoubleClickAction.
        if (DataContext is ListFileViewModel viewModel)
            await viewModel.DoubleClickAction(sender);
    }

    /// <summary>
    /// SetUploadText stores the fixed string "Upload..." under the text format of a DataObject.
    /// Instance is a shared singleton, and DataObjectHandler is a static delegate that stays null
    /// until something assigns it.
    /// </summary>
    private sealed class UploadTextProvider
    {
        public static Action<DataObject> DataObjectHandler;
        public static readonly UploadTextProvider Instance = new UploadTextProvider();

        internal void SetUploadText(DataObject data)
        {
            data.Set(DataFormats.Text, "Upload...");
        }
    }

    private partial class ListFileTemplates
    {
        /// <summary>
        /// Returns null when there is no provider, when it offers no IRootObjectProvider, or when
        /// the root object is not a ListFileView.
        /// </summary>
        private static ListFileView GetRoot(IServiceProvider serviceProvider)
        {
            if (serviceProvider?.GetService(typeof(IRootObjectProvider)) is IRootObjectProvider provider)
                return provider.RootObject as ListFileView;
            return null;
        }

        private static object FindResource(ListFileView root, string key)
        {
            // Looks up the key on the view first, then on the application. The result is null if
            // neither has the key or if no view or application exists.
            return root?.FindResource(key) ?? Application.Current?.FindResource(key);
        }

        private static void AddFileClickedHandler(Grid grid, ListFileView root)
        {
            // Direct covers presses on the grid itself and Bubble covers presses that rise from
            // its TextBlock or Image children. With a null root no handler is attached, so
            // double-clicking that cell does nothing.
            if (root != null)
                grid.AddHandler(InputElement.PointerPressedEvent, root.OnFileClicked, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        }

        public static object BuildUserFileEntityConverter(IServiceProvider serviceProvider)
        {
            // Each builder returns a new converter instance on every call and ignores the service
            // provider.
            return new UserFileEntityConverter();
        }

        public static object BuildOtherUserFileEntityConverter(IServiceProvider serviceProvider)
        {
            return new OtherUserFileEntityConverter();
        }

        public static object BuildSelsaviaFileConverter(IServiceProvider serviceProvider)
        {
            return new SelsaviaFileConverter();
        }

        public static object BuildCryptDecryptFileConverter(IServiceProvider serviceProvider)
        {
            return new CryptDecryptFileConverter();
        }

        public static object BuildDateConverter(IServiceProvider serviceProvider)
        {
            return new DateConverter();
        }

        public static object BuildSizeConverter(IServiceProvider serviceProvider)
        {
            return new SizeConverter();
        }

        public static object BuildMenuItemConverter(IServiceProvider serviceProvider)
        {
            return new MenuItemConverter();
        }

        public static object BuildOtherUserFolderEntityConverter(IServiceProvider serviceProvider)
        {
            return new OtherUserFolderEntityConverter();
        }

        public static object BuildFilterColorButtonConverter(IServiceProvider serviceProvider)
        {
            return new FilterColorButtonConverter();
        }

        public static object BuildTextColorConverter(IServiceProvider serviceProvider)
        {
            return new TextColorConverter();
        }

        public static object BuildDataGridTemplate(IServiceProvider serviceProvider)
        {
            // Without a provided name scope the parts are registered in a fresh NameScope that
            // only this method holds.
            var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();

            var grid = new Grid();
            // Row 0 sizes to the column headers and row 1 takes the remaining height for the rows.
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            grid.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));

            var headersPresenter = new DataGridColumnHeadersPresenter
            {
                Name = "PART_ColumnHeadersPresenter"
            };
            nameScope.Register("PART_ColumnHeadersPresenter", headersPresenter);
            Grid.SetRow(headersPresenter, 0);
            grid.Children.Add(headersPresenter);

            var scrollViewer = new ScrollViewer
            {
                Name = "PART_ScrollViewer",
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            nameScope.Register("PART_ScrollViewer", scrollViewer);
            Grid.SetRow(scrollViewer, 1);
            grid.Children.Add(scrollViewer);

            var rowsPresenter = new DataGridRowsPresenter
            {
                Name = "PART_RowsPresenter"
            };
            nameScope.Register("PART_RowsPresenter", rowsPresenter);
            // The rows area takes its context menu from a ContextMenu property on its inherited
            // data context.
            rowsPresenter.Bind(Control.ContextMenuProperty, new Binding("ContextMenu"));
            scrollViewer.Content = rowsPresenter;

            return grid;
        }

        public static object BuildFolderIconTemplate(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);

            var grid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            AddFileClickedHandler(grid, root);

            var viewbox = new Viewbox
            {
                Width = 20,
                Height = 20,
                Margin = new Thickness(0, 10, 0, 10)
            };
            // The Viewbox shows for folders and the Image is bound to !IsFolder, so only one of
            // the two is visible for a boolean IsFolder.
            viewbox.Bind(Visual.IsVisibleProperty, new Binding("IsFolder"));
            grid.Children.Add(viewbox);

            var path = new Avalonia.Controls.Shapes.Path
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Data = FindResource(root, "Icon.Folder") as Geometry,
                Fill = FindResource(root, "Colors.Folder") as IBrush
            };
            viewbox.Child = path;

            var image = new Image
            {
                Width = 20,
                Height = 20,
                Margin = new Thickness(0, 10, 0, 10)
            };
            // Non-folders show the image found at the item's IconPath.
            image.Bind(Image.SourceProperty, new Binding("IconPath"));
            image.Bind(Visual.IsVisibleProperty, new Binding("!IsFolder"));
            grid.Children.Add(image);

            return grid;
        }

        public static object BuildDisplayNameTemplate(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);

            var grid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            AddFileClickedHandler(grid, root);

            var tip = new TextBlock();
            tip.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            // The tooltip shows the full name, because the visible text below may be cut off with
            // an ellipsis.
            ToolTip.SetTip(grid, tip);

            var text = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            grid.Children.Add(text);

            return grid;
        }

        public static object BuildCryptedIconTemplate(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);

            var grid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            AddFileClickedHandler(grid, root);

            var image = new Image
            {
                Source = new SvgImageExtension("/Assets/img/crypted.svg").ProvideValue(serviceProvider) as IImage,
                Width = 10,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // A binding with no path passes the whole data item to the converter, which decides
            // visibility. The converter comes from the resource key CryptDecryptFileConverter, not
            // from the builder method above.
            image.Bind(Visual.IsVisibleProperty, new Binding
            {
                Converter = FindResource(root, "CryptDecryptFileConverter") as IValueConverter
            });
            grid.Children.Add(image);

            return grid;
        }
    }
}
