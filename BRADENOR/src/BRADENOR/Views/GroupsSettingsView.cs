/*
 * Builds the control from its markup, then sets its data context to the groups view model from
 * Splat's service locator.
 */
using Avalonia.Controls;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views;

public partial class GroupsSettingsView : UserControl
{
    public GroupsSettingsView()
    {
        InitializeComponent();
        DataContext = Locator.Current.GetService<IGroupsViewModel>();
    }
}
