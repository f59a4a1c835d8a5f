using System.Globalization;
using App.Drives;
using Xunit;

namespace Tests.App;

public class SettingsStoreTests
{
    [Fact]
    public void TheFirstRead_WritesTheDefaults_AndWhatIsSetIsReadBackFromTheFile()
    {
        using var folder = new TempProfileFolder();
        var store = new SettingsStore(folder);

        // The first read writes the defaults to the file: a 15-minute timeout, Downloads under the
        // user profile and no confirm popup.
        Assert.Equal(15, store.GetInactivityTimeoutMinutes());
        Assert.True(File.Exists(Path.Combine(folder.Path, "settings.json")));
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"), store.GetDownloadPath());
        Assert.False(store.GetConfirmPopup());

        store.SetDownloadPath("/data/downloads");
        store.SetInactivityTimeoutMinutes(45);
        store.SetConfirmPopupDeleteFolder(true);

        // A new store sees the values only if they were written to the file.
        var reread = new SettingsStore(folder);
        Assert.Equal("/data/downloads", reread.GetDownloadPath());
        Assert.Equal(45, reread.GetInactivityTimeoutMinutes());
        Assert.True(reread.GetConfirmPopupDeleteFolder());
    }

    [Fact]
    public void ASetter_BeforeAnyRead_IsSaved()
    {
        using var folder = new TempProfileFolder();

        // The setter saves even though nothing was read first.
        new SettingsStore(folder).SetDownloadPath("/data/first");

        Assert.Equal("/data/first", new SettingsStore(folder).GetDownloadPath());
    }

    [Fact]
    public void TheLanguage_IsTheCurrentCulture_UntilOneIsChosen()
    {
        using var folder = new TempProfileFolder();
        var store = new SettingsStore(folder);
        Assert.Equal(CultureInfo.CurrentCulture.Name, store.GetLocalization());

        store.SetLocalization("fr");
        Assert.Equal("fr", new SettingsStore(folder).GetLocalization());

        // Setting "none" clears the choice, so the current culture applies again.
        store.SetLocalization("none");
        Assert.Equal(CultureInfo.CurrentCulture.Name, store.GetLocalization());
    }
}
