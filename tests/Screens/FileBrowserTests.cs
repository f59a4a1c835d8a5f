using App.Configuration;
using App.Drives;
using App.Providers;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BRADENOR.Models;
using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using BRADENOR.Views;
using BrireBex.Core.Client;
using BrireBex.Core.Entity;
using Drive;
using Microsoft.Extensions.DependencyInjection;
using Splat;
using Tests.App;
using Xunit;

namespace Tests.Screens;

/// <summary>
/// The file browser on a local-folder drive, shown in its views and used with the mouse.
/// </summary>
public class FileBrowserTests : IDisposable
{
    /// <summary>
    /// Each test gets its own folder and settings profile, and Dispose deletes both.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("browser-").FullName;
    private readonly TempProfileFolder _profile = new();

    /// <summary>
    /// Application.Current is the App2 that ScreensApp configures.
    /// </summary>
    private static IServiceProvider Services => ((App2)Application.Current!).Services;

    public void Dispose()
    {
        Directory.Delete(_folder, true);
        _profile.Dispose();
    }

    /// <summary>
    /// The program's services without the account service (AccountManager2, which reads a hidden
    /// text as it is built, and which the file manager and contacts take). The browser needs none
    /// of them to select and open.
    /// </summary>
    private sealed class BrowserServices(IServiceProvider services) : ServiceResolver(services), AppServiceProvider
    {
        IContactManager AppServiceProvider.GetContactManager() => null!;
        FileManager AppServiceProvider.GetApiSettings() => null!;
        IUserDataService AppServiceProvider.GetUserProvider() => null!;
    }

    private sealed class Drives : IUserArrayViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<UserConnectionViewModel> UserConnections { get; set; } = [];
    }

    private async Task<UserConnection> LocalDrive()
    {
        var client = Services.GetRequiredService<IDriveClientProvider>().Provide(ILocalDriveType.DesktopName);
        // For the local-folder drive the access token is the folder path, so the browser lists
        // _folder.
        return new UserConnection(new BrowserServices(Services), null!, null!, null!)
            { DriveClient = client, AccessToken = await client.SetAccessToken(new AccessTokenEntity { AccessToken = _folder }) };
    }

    private ListFileViewModel Browser(UserConnection connection) => new(new BrowserServices(Services), () => connection, false,
        Services.GetRequiredService<INotificationService>(), new SettingsStore(_profile));

    private static void Click(Window window, Control row, int times)
    {
        // A point inside the row, converted to window coordinates because the mouse events are
        // sent to the window.
        var point = row.TranslatePoint(new Point(60, 5), window)!.Value;
        // Two press-and-release pairs in a row count as a double click.
        for (int i = 0; i < times; i++)
        {
            window.MouseDown(point, MouseButton.Left);
            window.MouseUp(point, MouseButton.Left);
        }
        // Runs the queued UI jobs, so selection and navigation have happened before the caller
        // asserts.
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task SelectingARow_SetsTheSelectedFile_AndADoubleClickOpensAFolder()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "docs"));
        File.WriteAllText(Path.Combine(_folder, "docs", "inner.txt"), "inner");
        File.WriteAllText(Path.Combine(_folder, "a.txt"), "a");
        var browser = Browser(await LocalDrive());
        var window = new Window { Width = 900, Height = 600, Content = new ListFileView { DataContext = browser } };
        window.Show();
        // Lets layout run so the DataGrid creates its rows. The rows are collected once, before
        // any click.
        Dispatcher.UIThread.RunJobs();
        var rows = window.GetVisualDescendants().OfType<DataGridRow>().ToList();

        Click(window, rows.Single(r => (r.DataContext as DriveFileEntity)?.Name == "a.txt"), 1);
        Assert.Equal("a.txt", browser.FileSelected.file?.Name);

        Click(window, rows.Single(r => (r.DataContext as DriveFileEntity)?.Name == "docs"), 2);
        // Opening a folder from the root leaves exactly one entry in the path.
        Assert.Equal("docs", Assert.Single(browser.ActualPath).Name);
        Assert.Equal("inner.txt", Assert.Single(browser.FilesToDisplay).Name);
    }

    /// <summary>
    /// The drives screen reads the drives and the browser factory from Splat; here they are a
    /// local drive and the factory above, then the program's own again.
    /// </summary>
    [AvaloniaFact]
    public async Task ChoosingADriveAgain_MakesNoSecondBrowser()
    {
        var drive = new UserConnectionViewModel { UserConnection = await LocalDrive(), IsButtonDrive = true };
        int made = 0;
        // The second entry is a blank drive to switch to and away from.
        Locator.CurrentMutable.RegisterConstant<IUserArrayViewModel>(new Drives { UserConnections = [drive, new UserConnectionViewModel()] });
        Locator.CurrentMutable.RegisterConstant<Func<UserConnection, ListFileViewModel>>(c => { made++; return Browser(c); });
        try
        {
            var drives = new CloudsView().FindControl<ListBox>("DrivesList")!;
            // Going 0, 1 and back to 0 with one browser made shows the first drive's browser is
            // reused.
            drives.SelectedIndex = 0;
            drives.SelectedIndex = 1;
            drives.SelectedIndex = 0;
            Assert.Equal(1, made);
        }
        finally
        {
            // Removes only the registrations made above, so later tests see the program's own
            // again.
            Locator.CurrentMutable.UnregisterCurrent(typeof(IUserArrayViewModel));
            Locator.CurrentMutable.UnregisterCurrent(typeof(Func<UserConnection, ListFileViewModel>));
        }
    }
}
