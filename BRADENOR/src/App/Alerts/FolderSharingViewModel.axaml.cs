/*
 * Code-behind for a recipient picker: picking a contact in an autocomplete box publishes a
 * ContactPermissionHolder on the message bus taken from Splat's locator. Pointer enter and exit
 * handlers on each dropdown item's Grid track the hovered contact. A tunnelling pointer handler
 * then selects that contact directly when a press lands below the box. Permission choices come
 * back as PermissionSelectedMessage on the same bus; they update a row of toggle buttons and a
 * summary text. Changing the permission combo box makes the view model check for modifications
 * after a delay.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using App.Providers;
using Core;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using Splat;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace App.Alerts
{
    public partial class ContactPermissionView : ReactiveUserControl<PopupRecipientsViewModel> // Haha, Avalonia's UserControl not MAUI's! 
    {
        IMessageBus bus;

        /// <summary>
        /// Set when the pointer enters an item's Grid and cleared on exit, when the dropdown closes
        /// and after it is used; null means no item is under the pointer.
        /// </summary>
        ContactFilePermission lastHoveredContact;

        public ContactPermissionView()
        {
            InitializeComponent();
            bus = Locator.Current.GetService<IMessageBus>();

            bus.Subscribe<PermissionSelectedMessage>(AddRecipient_Click, null);

            AutoCompleteBox rec_query = this.FindControl<AutoCompleteBox>(Constants.REC_QUERY);

            if (rec_query != null)
            {
                // Registered with the Tunnel strategy and handledEventsToo set to true, so it runs
                // before the dropdown's own handlers and even when the event is already marked
                // handled.
                rec_query.AddHandler(
                    Avalonia.Input.InputElement.PointerPressedEvent,
                    (s, e) =>
                    {
                        if (rec_query.IsDropDownOpen && lastHoveredContact != null) // Indicates that we're hovering over an item
                        {
                            // A Y position greater than the box's height means the press is below
                            // the text field, in the open dropdown.
                            if (e.GetPosition(rec_query).Y > rec_query.Bounds.Height)
                            {
                                rec_query.SelectedItem = lastHoveredContact;

                                lastHoveredContact = null;
                                e.Handled = true;

                                // The reset is posted to the dispatcher, so the selection change
                                // and its publish happen first. The box is then left with no
                                // selection.
                                Dispatcher.UIThread.InvokeAsync(() =>
                                {
                                    rec_query.SelectedItem = null;
                                });
                            }

                        }
                    }
                , Avalonia.Interactivity.RoutingStrategies.Tunnel, true);

                rec_query.DropDownClosed += (sender, args) =>
                {
                    lastHoveredContact = null;
                };
            }
        }

        private void ContactQueryBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContactFilePermission contact = (ContactFilePermission)((AutoCompleteBox)sender).SelectedItem;
            // A null selection, as after the posted reset above, publishes nothing.
            if (contact is null) return;

            bus.Publish(new ContactPermissionHolder(contact));
        }

        private void StackPanel_PointerEntered(object? e, PointerEventArgs pointerEnteredEventArgs)
        {
            // The sender is cast to Grid despite the handler's name; any other sender is ignored.
            var sp = e as Grid;

            if (sp != null)
            {
                if (sp.DataContext is ContactFilePermission cfp)
                {
                    lastHoveredContact = cfp;
                }
            }
        }

        private void StackPanel_PointerExited(object? e, PointerEventArgs pointerEnteredEventArgs)
        {
            lastHoveredContact = null;
        }

        /// <summary>
        /// Every child of the button's parent is cast to ToggleButton, and checked state is matched
        /// by Name. Buttons sharing a name would all end up checked.
        /// </summary>
        private void AddRecipient_Click(PermissionSelectedMessage message)
        {
            ToggleButton b = message.Button();
            var recipients = (StackPanel)b.Parent;

            foreach(var item in recipients.Children)
            {
                ToggleButton tb = (ToggleButton)item;
                tb.IsChecked = tb.Name == b.Name; // Only {Name} is checked.
            }

            ContactFilePermission r = (ContactFilePermission)b.DataContext;

            // The summary TextBlock is taken as the item at index 1 among the button panel's
            // logical siblings.
            TextBlock recipientText = (TextBlock)recipients.GetLogicalSiblings().ElementAtOrDefault(1);
            recipientText.Text = message.Summary();
        }

        private void QueryBox_GotFocus(object? sender, GotFocusEventArgs e)
        {
            AutoCompleteBox autBox = (AutoCompleteBox)sender;

            PopupRecipientsViewModel vm = (PopupRecipientsViewModel)autBox.DataContext;

            // Refills the addable contacts each time the box gains focus.
            vm.populateTempAddableContacts();
        }
        private async void PermissionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PopupRecipientsViewModel vm = DataContext as PopupRecipientsViewModel;
            if (vm is null) return;

            // The check runs 500 ms after the selection change; the await resumes on the UI
            // context.
            await Task.Delay(500);
            vm.CheckModifications();
        }
    }
}
