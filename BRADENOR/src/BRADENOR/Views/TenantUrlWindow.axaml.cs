using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using BRADENOR.ViewModels;

namespace BRADENOR.Views
{
    /// <summary>
    /// Asks for the server address; the dialog closes with the address the view model validated.
    /// </summary>
    public partial class TenantUrlWindow : Window
    {
        public TenantUrlWindow()
        {
            AvaloniaXamlLoader.Load(this);
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (DataContext is TenantUrlViewModel viewModel)
                viewModel.ValidateTenantUrl.Subscribe(url => Close(url));
        }
    }
}
