/*
 * Avalonia user control that loads its XAML markup, then takes its view model from Splat's service
 * locator.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels.Interfaces;
using Splat;
namespace App.Alerts;
public partial class BridgePopup : UserControl
{
	public BridgePopup()
	{
		InitializeComponent();
		// Set after the markup loads, so it replaces any DataContext the markup assigns.
		base.DataContext = Locator.Current.GetService<IBridgePopupViewModel>();
	}
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
