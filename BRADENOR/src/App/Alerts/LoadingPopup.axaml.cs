/*
 * Defines a popup user control whose constructor builds its visual content by loading the matching
 * XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace App.Alerts
{
    public partial class ConfirmMinimizedPopup : UserControl
    {
        public ConfirmMinimizedPopup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the XAML markup into this instance, filling in its content.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }

}
