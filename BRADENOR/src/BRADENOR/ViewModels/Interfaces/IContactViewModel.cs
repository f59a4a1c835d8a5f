/*
 * Exposes contact list view state: the observable contacts shown, the active contact and popup
 * visibility, plus returning to the list and closing the form.
 */
using BrireBex.Core.Entity;
using Avalonia.Controls;
using System.Threading.Tasks;
using BRADENOR.Models;
using System.Collections.ObjectModel;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface IContactViewModel
    {
        Task ReturnContactList();
        bool IsPopUpVisible { get; }
        ObservableCollection<Contact> ContactsToDisplay { get; }
        Contact ActiveContact { get; }
        void CloseContactForm();
    }
}
