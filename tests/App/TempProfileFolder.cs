using App.Drives;
using App.Providers;
using BRADENOR.Models;

namespace Tests.App;

/// <summary>
/// A profile folder under the temp folder, standing where the program's profile folder (whose name
/// is a hidden text) would be.
/// </summary>
internal sealed class TempProfileFolder : FilePathProvider, IDisposable
{
    private readonly object _lock = new();

    public string Path { get; } = Directory.CreateTempSubdirectory("svc-profile-").FullName;

    public object GetSyncRoot() => _lock;
    public string GetDataFolderPath() => Path;
    public string GetProfileFilePath() => System.IO.Path.Combine(Path, "user_profile.json");
    public string GetTemporaryFolderPath() => Directory.CreateDirectory(System.IO.Path.Combine(Path, "temp")).FullName;
    public string GetSharedFolderPath() => System.IO.Path.Combine(Path, "shared");
    public Settings? LoadSettings(string settingsFile) => new ProfilePathProvider().LoadSettings(settingsFile);

    public void Dispose() => Directory.Delete(Path, true);
}
