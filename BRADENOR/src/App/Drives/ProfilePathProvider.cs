/*
 * Resolves the application's folders and profile file under the user's roaming application-data
 * folder, and loads settings from JSON. Every path starts from GetAppDataRootPath, which appends
 * the application name from StringTable. The data and temporary folder getters create their folder
 * when it is missing, but only the data folder does so under the lock.
 */
using System;
using System.IO;
using System.Text.Json;
using App.Localization2;
using App.Providers;
using BRADENOR.Models;
using BrireBex.Core.Provider;

namespace App.Drives;

public class ProfilePathProvider : FilePathProvider, IWorkingPathProvider
{
    private const string USER_PROFILE_FILE = "user_profile.json";
    /// <summary>
    /// GetSyncRoot hands this out so that callers can serialize their own work with the data-folder
    /// creation.
    /// </summary>
    private readonly object @lock = new object();
    private static readonly JsonSerializerOptions SerializerOptions = new() { WriteIndented = true };

    public object GetSyncRoot()
	{
		return @lock;
	}

    public string GetDataFolderPath()
	{
		lock (@lock)
		{
			string workingPath = GetAppDataRootPath();
			if (!Directory.Exists(workingPath))
			{
				Directory.CreateDirectory(workingPath);
			}

			return workingPath;
		}
	}

    /// <summary>
    /// Goes through GetDataFolderPath, so the folder exists before the path is returned.
    /// </summary>
    public string GetProfileFilePath()
    {
        return Path.Combine(GetDataFolderPath(), StringTable.GetUserProfileFileName());
    }

    /// <inheritdoc />
    public string GetTemporaryFolderPath()
    {
        var workingPath = Path.Combine(GetAppDataRootPath(), StringTable.GetTempFolderName());
        if (!Directory.Exists(workingPath))
        {
            Directory.CreateDirectory(workingPath);
        }

        return workingPath;
    }

    public static string GetTemporaryFolder()
    {
        return Path.Combine(GetAppDataRootPath(), StringTable.GetTempFolderName());
    }

    public string GetSharedFolderPath()
    {
        return Path.Combine(GetAppDataRootPath(), StringTable.GetSharedFolderName());
    }

    public static string GetAppDataRootPath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.GetApplicationName());
    }

	public static JsonSerializerOptions GetJsonOptions()
	{
		return SerializerOptions;
	}

    /// <summary>
    /// Failures are written to the console and rethrown, and a JSON null yields null.
    /// </summary>
    public Settings? LoadSettings(string settingsFile)
    {
        using StreamReader reader = new StreamReader(settingsFile);
        try
        {
            return JsonSerializer.Deserialize<Settings>(reader.ReadToEnd(),
                GetJsonOptions());
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }
}
