namespace BRADENOR.Views {
    using global::System;
    using global::Avalonia;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Shapes;
    using global::Avalonia.Data;
    using global::Avalonia.Data.Converters;
    using global::Avalonia.Input;
    using global::Avalonia.Layout;
    using global::Avalonia.Markup.Xaml;
    using global::Avalonia.Media;
    using global::Avalonia.Svg.Skia;
    
    
    partial class ListFileView : global::Avalonia.Controls.UserControl {
        
        private partial class ListFileTemplates {
            
            // Tile for one entry: icon, sharing and encryption badges, and the display name below.
            public static object Build_20(IServiceProvider sp) {
                IRootObjectProvider rootProvider = (IRootObjectProvider)sp.GetService(typeof(IRootObjectProvider));
                ListFileView view = (ListFileView)rootProvider.RootObject;
                
                Grid item = new Grid();
                item.RowDefinitions = new RowDefinitions {
                    new RowDefinition(new GridLength(0, GridUnitType.Auto)),
                    new RowDefinition(new GridLength(0, GridUnitType.Auto))
                };
                item.Name = "item";
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(item, nameScope);
                nameScope.Register("item", item);
                item.Width = 100;
                item.Bind(ToolTip.TipProperty, new Binding("Name"));
                item.PointerPressed += view.OnFileClicked;
                DragDrop.SetAllowDrop(item, true);
                
                Viewbox folderBox = new Viewbox();
                item.Children.Add(folderBox);
                folderBox.Width = 30;
                folderBox.Height = 30;
                folderBox.Margin = new Thickness(0, 0, 0, 10);
                folderBox.Bind(Visual.IsVisibleProperty, new Binding("IsFolder"));
                
                Path folderIcon = new Path();
                folderBox.Child = folderIcon;
                folderIcon.HorizontalAlignment = HorizontalAlignment.Center;
                folderIcon.VerticalAlignment = VerticalAlignment.Center;
                folderIcon.Data = view.FindResource("Icon.Folder") as Geometry;
                object folderFill = view.FindResource("Colors.Folder");
                folderIcon.Fill = folderFill as IBrush ?? (folderFill is Color folderColor ? new SolidColorBrush(folderColor) : null);
                
                Image fileIcon = new Image();
                item.Children.Add(fileIcon);
                fileIcon.Bind(Image.SourceProperty, new Binding("IconPath"));
                fileIcon.Width = 30;
                fileIcon.Height = 30;
                fileIcon.Margin = new Thickness(0, 0, 0, 10);
                fileIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsFolder"));
                
                Image otherUserFileBadge = new Image();
                item.Children.Add(otherUserFileBadge);
                otherUserFileBadge.Source = new SvgImageExtension("/Assets/img/icon-shared-file.svg").ProvideValue(sp) as IImage;
                otherUserFileBadge.Width = 10;
                otherUserFileBadge.Margin = new Thickness(60, 10, 20, 0);
                otherUserFileBadge.Bind(Visual.IsVisibleProperty, new Binding {
                    Converter = view.FindResource("OtherUserFileEntityConverter") as IValueConverter
                });
                
                Image sharedFileBadge = new Image();
                item.Children.Add(sharedFileBadge);
                sharedFileBadge.Source = new SvgImageExtension("/Assets/img/icon-shared-file.svg").ProvideValue(sp) as IImage;
                sharedFileBadge.Width = 10;
                sharedFileBadge.Margin = new Thickness(60, 10, 20, 0);
                sharedFileBadge.Bind(Visual.IsVisibleProperty, new Binding("IsShared"));
                
                Image otherUserFolderBadge = new Image();
                item.Children.Add(otherUserFolderBadge);
                otherUserFolderBadge.Source = new SvgImageExtension("/Assets/img/icon-shared-folder.svg").ProvideValue(sp) as IImage;
                otherUserFolderBadge.Width = 10;
                otherUserFolderBadge.Margin = new Thickness(38, 8, 20, 0);
                otherUserFolderBadge.Bind(Visual.IsVisibleProperty, new Binding {
                    Converter = view.FindResource("OtherUserFolderEntityConverter") as IValueConverter
                });
                
                Image encryptedBadge = new Image();
                item.Children.Add(encryptedBadge);
                encryptedBadge.Source = new SvgImageExtension("/Assets/img/crypted.svg").ProvideValue(sp) as IImage;
                encryptedBadge.Width = 10;
                encryptedBadge.Margin = new Thickness(40, -42, 0, 0);
                encryptedBadge.Bind(Visual.IsVisibleProperty, new Binding {
                    Converter = view.FindResource("SelsaviaFileConverter") as IValueConverter
                });
                
                TextBlock nameText = new TextBlock();
                item.Children.Add(nameText);
                Grid.SetRow(nameText, 1);
                nameText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
                nameText.TextWrapping = TextWrapping.Wrap;
                nameText.TextAlignment = TextAlignment.Center;
                nameText.TextTrimming = TextTrimming.CharacterEllipsis;
                nameText.MaxLines = 1;
                
                return item;
            }
        }
    }
}
