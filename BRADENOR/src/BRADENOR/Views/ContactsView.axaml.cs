using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using Splat;

namespace BRADENOR.Views;

/// <summary>
/// The contacts screen: the contact list and the contact form over it.
/// </summary>
public partial class ContactsView : UserControl
{
    public ContactsView()
    {
        AvaloniaXamlLoader.Load(this);
        // Like the settings pages, it reads its view model from the Splat locator; the list is read
        // each time the screen is shown.
        DataContext = Locator.Current.GetService<IContactViewModel>();
        PropertyChanged += async (_, e) =>
        {
            if (e.Property == IsVisibleProperty && IsVisible && DataContext is IContactViewModel viewModel)
                await viewModel.ReturnContactList();
        };
    }

    private void OnAddContact(object sender, RoutedEventArgs e) => (DataContext as ContactViewModel)?.OpenContactForm(null);

    private void OnEditContact(object sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.DataContext is Contact contact)
            (DataContext as ContactViewModel)?.OpenContactForm(contact);
    }

    private async void OnDeleteContact(object sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.DataContext is Contact contact && DataContext is ContactViewModel viewModel)
            await viewModel.DeleteContact(contact);
    }
}
