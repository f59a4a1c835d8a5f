/*
 * Maps an alert state string to a localized title read from the assembly's resources. States it
 * doesn't know pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

public class AlertTitleConverter : IValueConverter
{
    private readonly ResourceManager _rm;
    private readonly Dictionary<string, string> _dic;

    public AlertTitleConverter()
    {
        _rm = new ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(AlertTitleConverter).Assembly);
        // Titles are resolved once, here, in the UI culture that is current at construction. A
        // missing resource becomes an empty string, and two states map straight to empty.
        _dic = new Dictionary<string, string>
        {
            { "Error", _rm.GetString("ErrorMessage") ?? string.Empty },
            { "Warning", _rm.GetString("WarningTitle") ?? string.Empty },
            { "Offline", _rm.GetString("OfflineTitle") ?? string.Empty },
            { "Online", _rm.GetString("OnlineTitle") ?? string.Empty },
            { "AccountNotVerified", string.Empty },
            { "KemMigration", string.Empty }
        };
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is string state && _dic.TryGetValue(state, out var title))
            return title;
        // Unknown strings and non-string values come back as given; for example "Success" returns
        // "Success".
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
