/*
 * Loads the control's markup, then sets its data context to the groups view model resolved from
 * Splat's service locator.
 */
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using BRADENOR.Models;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;
using Splat;

namespace BRADENOR.Views
{
    public partial class GroupKeysButtonView : UserControl
    {
        public GroupKeysButtonView()
        {
            InitializeComponent();
            // Resolved once here, so the view model must be registered before this view is
            // created.
            DataContext = Splat.DependencyResolverMixins.GetService<IGroupsViewModel>(Locator.Current);
        }
    }
}
