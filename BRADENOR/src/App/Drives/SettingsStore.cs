/*
 * Keeps user settings in a JSON file under the data folder, loading it once into a cached Settings
 * object and writing the whole object back after every change. SELECT is the single entry point:
 * it creates the file with defaults when missing, then loads it under the FilePathProvider sync
 * root. Getters read from the cache, and setters change the cached object and then rewrite the
 * file.
 */
using App.Providers;
using BRADENOR.Models;
using System.Text.Json;
using static BRADENOR.Models.Constants;

namespace App.Drives
{
    // An implement of ISettingsStore
    public class SettingsStore : ISettingsStore
    {
        const string SETTINGSFILE = "settings.json";
        private readonly FilePathProvider _folderEnvironment;
        private Settings Settings = null;

        public SettingsStore(FilePathProvider folderEnvironment)
        {
            _folderEnvironment = folderEnvironment;
        }

        /// <summary>
        /// Double-checked lazy load: the outer null test skips the lock once loaded, and the inner
        /// test stops a thread that waited on the lock from loading again.
        /// </summary>
        private Settings SELECT()
        {
            if (Settings == null)
            {
                lock (_folderEnvironment.GetSyncRoot())
                {
                    if (Settings == null)
                    {
                        string Settingsfile = getFileSettings();
                        if (!File.Exists(Settingsfile))
                        {
                            // The object created there is replaced by the one LoadSettings reads
                            // back, so the cache always comes from the file.
                            CreateSettingsFileIfNotExist();
                        }
                        // Every setter goes through SELECT, so none of them needs a getter to
                        // have run first.
                        Settings = _folderEnvironment.LoadSettings(Settingsfile);
                    }
                }
            }
            return Settings;
        }

        private string getFileSettings()
        {
            return Path.Combine(_folderEnvironment.GetDataFolderPath(), SETTING.SETTINGSFILE.GetCode());
        }

        /// <summary>
        /// Writes defaults only when the file is absent: DownloadPath under the user profile folder
        /// and ConfirmPopup false, while other properties keep the Settings defaults.
        /// FileMode.Create would truncate an existing file, so the File.Exists check is what
        /// protects it.
        /// </summary>
        private void CreateSettingsFileIfNotExist()
        {
            string setting_file = Path.Combine(_folderEnvironment.GetDataFolderPath(), SETTING.SETTINGSFILE.GetCode());
            if (!File.Exists(setting_file))
            {
                // The settings to use
                Settings = new Settings();
                string defaultdir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), SETTING.DOWNDIR.GetCode());
                Settings.DownloadPath = defaultdir;
                Settings.ConfirmPopup = false;
                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(Settings, ProfilePathProvider.GetJsonOptions());
                // Write the file
                using (FileStream fileStream = File.Open(setting_file, FileMode.Create, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.Write(jsonString);
                }
            }
        }

        /// <summary>
        /// A stored value of null or LOCALIZATION.NONE falls back to the current culture name, so a
        /// value is returned even when the user never chose one.
        /// </summary>
        public string GetLocalization()
        {
            var value = SELECT().Localization;
            if (value == null || value == LOCALIZATION.NONE.GetCode()) 
                return System.Globalization.CultureInfo.CurrentCulture.Name;
            else
                return value;
        }
        public string GetDownloadPath() { return SELECT().DownloadPath; }

        public bool GetConfirmPopup() { return SELECT().ConfirmPopup; }
        public bool GetConfirmPopupDeleteFolder() { return SELECT().ConfirmPopupDeleteFolder; }

        public int GetLastDriveSelected() {  return SELECT().LastDriveSelected; }

        public int GetInactivityTimeoutMinutes() {  return SELECT().InactivityTimeoutMinutes; }


        /// <summary>
        /// Rewrites the whole file from the cached instance with the same JSON options used when
        /// creating it; nothing is merged with what is on disk.
        /// </summary>
        private void WriteSettings()
        {
            string setting_file = getFileSettings();
            string jsonString = JsonSerializer.Serialize(Settings, ProfilePathProvider.GetJsonOptions());
            File.WriteAllText(setting_file, jsonString);
        }

        public void SetDownloadPath(string dowloadPath)
        {
            SELECT().DownloadPath = dowloadPath;
            WriteSettings();
        }
        public void SetLocalization(string localization)
        {
            SELECT().Localization = localization;
            WriteSettings();
        }

        public void SetConfirmPopup(bool confirmPopup)
        {
            SELECT().ConfirmPopup = confirmPopup;
            WriteSettings();
        }

        public void SetConfirmPopupDeleteFolder(bool confirmPopupdf)
        {
            SELECT().ConfirmPopupDeleteFolder = confirmPopupdf;
            WriteSettings();
        }

        public void SetLastDriveSelected(int lastdriveselected)
        {
            SELECT().LastDriveSelected = lastdriveselected;
            WriteSettings();
        }

        public void SetInactivityTimeoutMinutes(int value)
        {
            SELECT().InactivityTimeoutMinutes = value;
            WriteSettings();
        }
    }
}
