/*
 * Builds the controls for a file list's column cells in code rather than markup: a shared-status
 * icon column, a modified-date cell, an extension cell and a size cell. Each builder resolves the
 * owning ListFileView from the service provider, looks up value converters among that view's
 * resources by key, and wraps its content in a grid whose pointer presses go to the view's
 * OnFileClicked.
 */
#pragma warning disable CS0105
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Svg.Skia;
using Avalonia.Threading;
using Avalonia.LogicalTree;
using Microsoft.Extensions.Logging;
using ReactiveUI;
#pragma warning restore CS0105

namespace BRADENOR.Views;

public partial class ListFileView : UserControl
{
    #region Init component

    public ListFileView()
    {
        InitializeComponent();
    }

    #endregion 

    private partial class ListFileTemplates
    {
        /// <summary>
        /// Stacks three 10-wide icons in one 18-wide cell, each shown only while its own binding
        /// gives true; a Binding with a converter but no path hands the whole row item to the
        /// converter, while the middle icon reads the item's IsShared directly.
        /// </summary>
        public static object BuildSharedFileRow(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);
            var grid = CreateRowGrid(root);
            grid.Width = 18;
            grid.Children.Add(CreateSharedIcon(serviceProvider, "/Assets/img/icon-shared-file.svg",
                new Binding { Converter = FindConverter(root, "OtherUserFileEntityConverter") }));
            grid.Children.Add(CreateSharedIcon(serviceProvider, "/Assets/img/icon-shared-file.svg",
                new Binding("IsShared")));
            grid.Children.Add(CreateSharedIcon(serviceProvider, "/Assets/img/icon-shared-folder.svg",
                new Binding { Converter = FindConverter(root, "OtherUserFolderEntityConverter") }));
            return grid;
        }

        public static object BuildModifiedDateCell(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);
            // The date text comes from LastModifyingDatetime as formatted by the view's
            // DateConverter resource.
            return CreateTextCell(root,
                new Binding("LastModifyingDatetime") { Converter = FindConverter(root, "DateConverter") },
                HorizontalAlignment.Left);
        }

        public static object BuildExtensionCell(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);
            return CreateTextCell(root, new Binding("Extension"), HorizontalAlignment.Left);
        }

        public static object BuildSizeCell(IServiceProvider serviceProvider)
        {
            var root = GetRoot(serviceProvider);
            // Right-aligned so sizes line up at their ends; the raw Size is turned into text by
            // the SizeConverter resource.
            return CreateTextCell(root,
                new Binding("Size") { Converter = FindConverter(root, "SizeConverter") },
                HorizontalAlignment.Right);
        }

        public static object BuildEmptyWrapPanel(IServiceProvider serviceProvider)
        {
            return new WrapPanel();
        }

        private static IValueConverter FindConverter(ListFileView root, string key)
        {
            // The as-cast gives null for any resource under this key that isn't an
            // IValueConverter.
            return root.FindResource(key) as IValueConverter;
        }

        private static Grid CreateRowGrid(ListFileView root)
        {
            var grid = new Grid
            {
                Margin = new Thickness(8, 0, 8, 0)
            };
            // Direct and Bubble together let the handler run both for presses on the grid itself
            // and for presses that start on its icon or text children and bubble up.
            grid.AddHandler(InputElement.PointerPressedEvent,
                new EventHandler<PointerPressedEventArgs>(root.OnFileClicked),
                RoutingStrategies.Direct | RoutingStrategies.Bubble);
            return grid;
        }

        private static Image CreateSharedIcon(IServiceProvider serviceProvider, string path, Binding visibility)
        {
            var image = new Image
            {
                Source = new SvgImageExtension(path).ProvideValue(serviceProvider) as IImage,
                Width = 10,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // The icon's visibility follows the given binding, so each icon shows or hides per
            // row.
            image.Bind(Visual.IsVisibleProperty, visibility);
            return image;
        }

        private static Grid CreateTextCell(ListFileView root, Binding text, HorizontalAlignment alignment)
        {
            // Reusing the row grid gives every text cell the same margin and click handling as the
            // icon cell.
            var grid = CreateRowGrid(root);
            var textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = alignment
            };
            textBlock.Bind(TextBlock.TextProperty, text);
            grid.Children.Add(textBlock);
            return grid;
        }
    }
}
