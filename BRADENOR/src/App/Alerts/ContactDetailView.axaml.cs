/*
 * Code-behind for a contact view bound to ContactViewModel. Losing focus on the mailbox box runs
 * the validator and stores the result in the view model's ErrorPhoneNumber flag. Additional
 * mailbox entries are committed through the view model on focus loss or Return. A
 * CloseDropDownMessage from the message bus closes the country code combo box on the UI thread.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Splat;
using App.Configuration;
using App.Providers;
using Core;
using BRADENOR.ViewModels;

namespace App.Alerts;

public partial class ContactView : ReactiveUserControl<ContactViewModel>
{
    #region fields

    private readonly TextBoxValidator validator;

    #endregion

    private readonly ComboBox? dropDownCombo;

    #region constructor

    public ContactView()
    {
        InitializeComponent();
        validator = new TextBoxValidator();

        var messageBus = Locator.Current.GetService<IMessageBus>();

        // If no bus is registered, the view simply never receives close requests.
        messageBus?.Subscribe<CloseDropDownMessage>(Handle, null);

        dropDownCombo = this.FindControl<ComboBox>(nameof(countryCodePicker));
    }

    #endregion

    #region event Handlers

    private void OnMailBoxTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        var mailBoxTextBox = sender as TextBox;
        if (mailBoxTextBox is null || DataContext is not ContactViewModel vm) return;

        // Clears the flag first, so only the current validation result is shown.
        vm.ErrorPhoneNumber = false;
        var bIsInvalid = false;
        validator.TrimAndApplyTextBox(ref mailBoxTextBox, ref bIsInvalid);

        vm.ErrorPhoneNumber = bIsInvalid;
    }

    private void OnMailBoxAdditionalTextBoxLostFocus(object sender, RoutedEventArgs e)
        => TryAddMailBoxAdditionalTextBoxAdded(sender);

    private void OnMailBoxAdditionalTextBoxPressKey(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return) return;

        // Return is marked handled only when the commit succeeds. Otherwise the key keeps
        // bubbling.
        if (TryAddMailBoxAdditionalTextBoxAdded(sender))
            e.Handled = true;
    }

    private bool TryAddMailBoxAdditionalTextBoxAdded(object? e)
    {
        if (e is not TextBox tx) return false;
        if (DataContext is not ContactViewModel vm) return false;

        vm.MailToAdd = tx.Text;
        return vm.CommitLineToAdd();
    }

    private void Handle(CloseDropDownMessage e)
    {
        if (dropDownCombo is null) return;

        // The message may arrive off the UI thread, so closing is posted to the dispatcher.
        // HandleItem relies on the null check above, and the readonly field cannot change
        // afterwards.
        Dispatcher.UIThread.Post(HandleItem);
    }

    private void HandleItem()
    {
        dropDownCombo!.IsDropDownOpen = false;
    }

    #endregion
}
