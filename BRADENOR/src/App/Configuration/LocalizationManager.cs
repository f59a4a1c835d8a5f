using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using App.Providers;
using BRADENOR.Models;

namespace App.Configuration;

/// <summary>
/// The languages the program offers and the one the user chose (kept in the settings).
/// </summary>
public class LocalizationManager
{
    private readonly ISettingsStore _settingsStore;

    public LocalizationManager(ISettingsStore settingsStore)
    {
        _settingsStore = settingsStore;
    }

    /// <summary>The offered languages by code.</summary>
    public Dictionary<string, BRADENOR.Models.Localization> GetAvailableLanguages() => new()
    {
        ["en"] = new BRADENOR.Models.Localization { Code = "en", Name = "English" },
        ["fr"] = new BRADENOR.Models.Localization { Code = "fr", Name = "Français" },
    };

    /// <summary>
    /// The chosen language among languages: the setting's code, else its two-letter part, else the
    /// first offered.
    /// </summary>
    public BRADENOR.Models.Localization GetCurrentLanguage(Dictionary<string, BRADENOR.Models.Localization> languages)
    {
        string code = _settingsStore.GetLocalization() ?? string.Empty;
        if (languages.TryGetValue(code, out var exact))
            return exact;
        string neutral = code.Split('-')[0];
        return languages.TryGetValue(neutral, out var byNeutral) ? byNeutral : languages.Values.FirstOrDefault();
    }

    /// <summary>Keeps the code in the settings and makes it the language of the texts shown from now on.</summary>
    public void SetLanguage(string? code)
    {
        if (string.IsNullOrEmpty(code))
            return;
        _settingsStore.SetLocalization(code);
        CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(code);
    }
}
