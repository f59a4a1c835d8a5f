/*
 * Handles an event raised by an email text box. The trimmed text goes through a validator, and the
 * result is written as error flags on the main window view model, which is taken from the parent's
 * data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using App.Configuration;
using BRADENOR.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace App.Drives
{
    public partial class EmailEntryView : UserControl
    {
        private TextBoxValidator _emailVerificator;

        public EmailEntryView()
        {
            InitializeComponent();
            _emailVerificator = new TextBoxValidator();
        }


        private void OpenPopupCommand(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // When the text is null, nothing runs, so both error flags keep their previous values.
            if (textBox.Text != null)
            {
                string email = textBox.Text.Trim();

                // The parent's data context must be a MainWindowViewModel, or the cast throws.
                var mainWindow = (MainWindowViewModel)Parent.DataContext;

                bool emailInvalid = false;
                _emailVerificator.ApplyValue(email, ref emailInvalid);

                // Any text, even blank text, clears the empty-email flag. ErrorMail gets whatever
                // the validator left in the ref argument, which starts as false.
                mainWindow.ErrorEmailEmpty = false;
                mainWindow.ErrorMail = emailInvalid;
            }
        }
    }
}
