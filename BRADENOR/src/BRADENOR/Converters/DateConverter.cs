/*
 * Reformats date strings into a pattern chosen from the stored language setting: day-first with a
 * 24-hour clock for languages starting with "fr", month-first with a 12-hour clock otherwise.
 */
using System;
using System.Globalization;
using App.Providers;
using Avalonia.Data.Converters;
using Splat;

namespace BRADENOR.Converters;

public class DateConverter : IValueConverter
{
    private readonly ISettingsStore _settingsManager;
    private readonly CultureInfo _cultureInfo;
    private readonly string _dateFormat;

    /// <summary>
    /// Needs a registered ISettingsStore whose Language is a culture name that CultureInfo accepts.
    /// The culture and format then stay fixed for the converter's lifetime.
    /// </summary>
    public DateConverter()
    {
        _settingsManager = Locator.Current.GetService<ISettingsStore>();
        string language = _settingsManager.Language;
        _cultureInfo = new CultureInfo(language);
        _dateFormat = language.StartsWith("fr", StringComparison.OrdinalIgnoreCase) ? "dd/MM/yyyy HH:mm" : "M/d/yyyy h:mm tt";
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string text)
        {
            // Text already in the target format returns untouched. Other text is parsed with the
            // current culture and reformatted, and unparseable text or non-strings come back as
            // given.
            if (DateTime.TryParseExact(text, _dateFormat, _cultureInfo, DateTimeStyles.None, out _))
                return text;
            if (!DateTime.TryParse(text, out var date))
                return text;
            return date.ToString(_dateFormat, _cultureInfo);
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
