/*
 * Loads this control's markup and binds it to the paired-sessions view model from Splat's locator.
 */
using Avalonia.Controls;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views
{
    public partial class NuageMenuView : UserControl
    {
        public NuageMenuView()
        {
            InitializeComponent();
            // Resolved during construction, so the view model must already be registered with
            // Splat.
            DataContext = Splat.Locator.Current.GetService<IPairedSessionsViewModel>();
        }
    }
}
