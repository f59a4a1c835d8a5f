using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Svg.Skia;
using App.Configuration;
using App.Localization2;

namespace App.Drives
{
    public class SpinnerView : UserControl
    {
        private static readonly Uri BaseUri = new Uri("avares://SELSAVIA-UI/");

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
        internal StackPanel RootPanel;

        public SpinnerView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            BuildLayout();
        }

        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.11.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml) {
                BuildLayout();
            }

            var nameScope = this.FindNameScope();
            RootPanel = nameScope?.Find<StackPanel>(StringTable.JX());
        }

        private void BuildLayout()
        {
            var nameScope = new NameScope();

            var rootPanel = new StackPanel
            {
                Width = 200d,
                Height = 80d,
                Name = StringTable.JX()
            };
            Content = rootPanel;
            nameScope.Register(StringTable.JX(), rootPanel);
            rootPanel.Bind(Visual.IsVisibleProperty, new Binding(StringTable.JY()));
            rootPanel.ZIndex = 2;
            rootPanel.Margin = new Thickness(0d, 0d, 0d, 100d);

            var border = new Border
            {
                Background = new ImmutableSolidColorBrush(0xFFFFFFFFu),
                BorderBrush = new ImmutableSolidColorBrush(0xFFDDDDDDu),
                BorderThickness = new Thickness(1d),
                CornerRadius = new CornerRadius(3d),
                Padding = new Thickness(10d)
            };
            rootPanel.Children.Add(border);

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                VerticalAlignment = VerticalAlignment.Center
            };
            border.Child = grid;

            var spinnerClass = StringTable.IW();
            var image = new Image
            {
                HorizontalAlignment = HorizontalAlignment.Center
            };
            grid.Children.Add(image);
            Grid.SetRow(image, 0);
            image.Classes.Add(spinnerClass);
            image.Source = new SvgImage { Source = SvgSource.Load(StringTable.Iw(), BaseUri) };
            image.Width = 20d;

            var animation = new Animation
            {
                Duration = TimeSpan.FromSeconds(2),
                IterationCount = IterationCount.Parse(StringTable.IX())
            };
            var startFrame = new KeyFrame { Cue = Cue.Parse(StringTable.Ix(), CultureInfo.InvariantCulture) };
            startFrame.Setters.Add(new Setter(RotateTransform.AngleProperty, 0d));
            animation.Children.Add(startFrame);
            var endFrame = new KeyFrame { Cue = Cue.Parse(StringTable.IY(), CultureInfo.InvariantCulture) };
            endFrame.Setters.Add(new Setter(RotateTransform.AngleProperty, 360d));
            animation.Children.Add(endFrame);

            var style = new Style(x => x.OfType<Image>().Class(spinnerClass));
            style.Animations.Add(animation);
            image.Styles.Add(style);

            var text = new TextBlock();
            grid.Children.Add(text);
            Grid.SetRow(text, 1);
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.Margin = new Thickness(10d);
            text.Text = LocalizedStrings.ck();

            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }
    }
}
