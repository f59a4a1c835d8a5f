/*
 * Builds a view in code: a white grid anchored bottom-right that holds three small SVG icons and a
 * progress bar, all bound to the data context through paths taken from StringTable. No row or
 * column is defined, so all four children share one cell, and the icons (ZIndex 1, left-aligned)
 * sit over the left end of the bar (ZIndex 0).
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Avalonia.Svg.Skia;
using App.Localization2;

namespace App.Alerts;

public class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// With false, BuildLayout is skipped and Content stays unset.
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
        // Base URI against which CreateIcon resolves each SVG path.
        var baseUri = new Uri(StringTable.@is());

        var grid = new Grid
        {
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Right,
            Background = new ImmutableSolidColorBrush(0xFFFFFFFF)
        };
        Content = grid;

        // Each icon's own visibility binding decides whether it shows.
        grid.Children.Add(CreateIcon(StringTable.iT(), StringTable.it(), baseUri));
        grid.Children.Add(CreateIcon(StringTable.iU(), StringTable.iu(), baseUri));
        grid.Children.Add(CreateIcon(StringTable.iV(), StringTable.iv(), baseUri));

        var progressBar = new ProgressBar
        {
            ZIndex = 0,
            Width = 250d,
            ShowProgressText = true
        };
        grid.Children.Add(progressBar);
        // With RangeBase's default Minimum of 0, a Value of 50 and a Maximum of 200 fill a quarter
        // of the bar.
        progressBar.Bind(RangeBase.ValueProperty, new Binding(StringTable.iW()));
        progressBar.Bind(RangeBase.MaximumProperty, new Binding(StringTable.iw()));
        progressBar.Bind(ProgressBar.ProgressTextFormatProperty, new Binding(StringTable.iX()));
        progressBar.Foreground = new ImmutableSolidColorBrush(0xFFE5E7EB);
    }

    private static Image CreateIcon(string visibilityPath, string svgPath, Uri baseUri)
    {
        var image = new Image
        {
            ZIndex = 1,
            HorizontalAlignment = HorizontalAlignment.Left,
            Width = 15d,
            Height = 15d
        };
        image.Bind(IsVisibleProperty, new Binding(visibilityPath));
        // The SVG is loaded right away, while the icon is being built.
        image.Source = new SvgImage { Source = SvgSource.Load(svgPath, baseUri) };
        return image;
    }
}
