/*
 * A user control with no logic of its own; its content comes from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace App.Alerts
{
    public partial class PopupPanel : UserControl
    {
        public PopupPanel()
        {
            // Must run first, before the control is used, so its XAML content exists.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
