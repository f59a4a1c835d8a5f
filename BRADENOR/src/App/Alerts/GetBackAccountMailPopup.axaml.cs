/*
 * Popup control that checks an entered mail address: its handler trims the text box's value, runs
 * it through the validator and copies the result into the main window view model's error flags.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Interactivity;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using App.Configuration;
using BRADENOR.ViewModels;

namespace App.Alerts;

public partial class GetBackAccountMailPopup : UserControl
{
    private TextBoxValidator validator;

    public GetBackAccountMailPopup()
    {
	InitializeComponent();
	validator = new();
    }

    private void InitializeComponent()
    {
	AvaloniaXamlLoader.Load(this);
    }

    private void Connect_Mail(object sender, RoutedEventArgs e)
    {
	TextBox tb = (TextBox)sender;
	// When the text is null, the view model's error flags are left unchanged.
	if(tb.Text != null)
	{
	    string mail = tb.Text.Trim();
	    MainWindowViewModel? vm = (MainWindowViewModel)Parent.DataContext;
	    bool TestMail = false;
	    validator.ApplyValue(mail, ref TestMail);
	    vm.ErrorEmailEmpty = false;
	    vm.ErrorMail = TestMail;
	}
    }

}
