using App.Configuration;
using App.Providers;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using BRADENOR.ViewModels;
using BRADENOR.Views;
using Microsoft.Extensions.DependencyInjection;
using SELSAVIA.NextcloudGateway;
using Xunit;

namespace Tests.Screens;

/// <summary>
/// The routed popups that open without a hidden text, each opened through the program's view
/// model factory and view locator and pressed once.
/// </summary>
public class PopupTests
{
    private static IServiceProvider Services => ((App2)Application.Current!).Services;

    private static TestScreen Show(out Window window)
    {
        // The factory comes from the program's own services, so the popups are built as in the
        // program.
        var screen = new TestScreen(Services.GetRequiredService<ViewModelFactory>());
        window = new Window { Content = new RoutedViewHost { Router = screen.Router } };
        window.Show();
        return screen;
    }

    private static Button ButtonOf(Window window, Func<Button, bool> which)
    {
        // Running jobs first lets the routed view be created before its buttons are searched.
        Dispatcher.UIThread.RunJobs();
        return window.GetLogicalDescendants().OfType<Button>().First(which);
    }

    private static void Press(Button button)
    {
        ((IInvokeProvider)ControlAutomationPeer.CreatePeerForElement(button)).Invoke();
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void ModalError_ShowsItsMessage_AndCloses()
    {
        var screen = Show(out var window);
        screen.Navigate<ModalErrorViewModel>(vm => vm.ModalAlertError = "The file could not be read.");

        // The message is set after navigation, so the jobs must run before its text is shown.
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(window.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "The file could not be read.");
        Press(ButtonOf(window, b => b.Name == "CloseButton"));

        Assert.Empty(screen.Router.NavigationStack);
    }

    [AvaloniaFact]
    public void ModalSuccess_Close_ClearsTheScreenBeforeItsCallback()
    {
        var screen = Show(out var window);
        // A value of -1 means the callback never ran.
        int stackWhenClosed = -1;
        screen.Navigate<ModalSuccessViewModel>(vm => vm.OnClose = () => stackWhenClosed = screen.Router.NavigationStack.Count);

        Press(ButtonOf(window, b => b.Name == "CloseButton"));

        // A value of 0 proves the stack was cleared before OnClose ran.
        Assert.Equal(0, stackWhenClosed);
    }

    [AvaloniaFact]
    public void CertifRequestSent_Close_RunsWhatComesNext()
    {
        var screen = Show(out var window);
        bool closed = false;
        screen.Navigate<CertifRequestSentPopupViewModel>(vm =>
        {
            vm.IsVerified = true;
            vm.OnClose = () => closed = true;
        });

        Press(ButtonOf(window, b => b.Name == "CloseButton"));

        Assert.True(closed);
        Assert.Empty(screen.Router.NavigationStack);
    }

    [AvaloniaFact]
    public void PlatformTrust_Trust_HandsTheLinkOnOnceThePopupIsGone()
    {
        var screen = Show(out var window);
        var link = new PairingLink("platform.example", "p1", "k1");
        PairingLink? trusted = null;
        int stackWhenTrusted = -1;
        screen.Navigate<PlatformTrustPopupViewModel>(vm =>
        {
            vm.Link = link;
            vm.OnTrusted = l => { trusted = l; stackWhenTrusted = screen.Router.NavigationStack.Count; };
        });

        // The button is found by the localized caption the view shows.
        Press(ButtonOf(window, b => b.Content is TextBlock { Text: var text } && text == LocalizedStrings.PlatformTrustConfirm));

        Assert.Same(link, trusted);
        // A value of 0 proves the popup was gone before OnTrusted ran.
        Assert.Equal(0, stackWhenTrusted);
    }

    /// <summary>
    /// A Nextcloud client's sign-in waits on the approval popup: the program's ClientApproval asks
    /// through the message bus, the popup answers with the account chosen, or with none.
    /// </summary>
    [AvaloniaFact]
    public async Task NextcloudApproval_AllowGivesTheAccount_CancelGivesNone()
    {
        var screen = Show(out var window);
        var bus = Services.GetRequiredService<IMessageBus>();
        // Each approval request on the bus opens the popup on this screen.
        var subscription = bus.Subscribe<ClientApproval>(request =>
            screen.Navigate<NextcloudClientApprovalPopupViewModel>(vm => vm.Approval = request));
        var approval = Services.GetRequiredService<IClientApproval>();
        try
        {
            // The task is awaited only after the press, because it completes only when the popup
            // answers.
            var allowed = approval.ApproveAsync("Desktop client", CancellationToken.None);
            Press(ButtonOf(window, b => b.Content is TextBlock { Text: var text } && text == LocalizedStrings.Approve));
            var account = await allowed;

            var refused = approval.ApproveAsync("Desktop client", CancellationToken.None);
            Press(ButtonOf(window, b => b.Content is TextBlock { Text: var text } && text == LocalizedStrings.Cancel));

            Assert.NotNull(account);
            // The account given is the one with the gateway's storage login.
            Assert.Equal(Services.GetRequiredService<BRADENOR.Services.Nuage.NuageGatewaySettings>().StorageLogin, account!.LoginName);
            Assert.Null(await refused);
            Assert.Empty(screen.Router.NavigationStack);
        }
        finally
        {
            // Unsubscribing keeps later requests on the shared bus from navigating this screen.
            bus.Unsubscribe(subscription);
        }
    }

    [AvaloniaFact]
    public void TenantUrlWindow_Validate_ClosesWithTheHttpsAddress()
    {
        var owner = new Window();
        owner.Show();
        var dialog = new TenantUrlWindow { DataContext = new TenantUrlViewModel() };
        // The task completes when the dialog closes and carries the address it returns.
        var result = dialog.ShowDialog<string>(owner);
        Dispatcher.UIThread.RunJobs();

        dialog.GetLogicalDescendants().OfType<TextBox>().Single(t => t.Name == "TenantUrlTextBox").Text = "cloud.example.org";
        Press(dialog.GetLogicalDescendants().OfType<Button>().Single(b => b.Name == "ValidateButton"));

        Assert.True(result.IsCompleted);
        Assert.Equal("https://cloud.example.org", result.Result);
    }
}
