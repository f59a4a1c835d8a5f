/*
 * Translates a permission role name into its position in the fixed role list, and a position back
 * into the role name.
 */
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using System.Linq;

namespace BRADENOR.Converters;
public class FilePermissionTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string permission = (string)value;
        // Picks the first role whose text contains the given text, so "write" finds "writer" at
        // index 1. Null or no match falls back to index 0, "reader".
        int index = permission == null ? -1 : Array.FindIndex(_roles, role => role.Contains(permission));

        return index == -1 ? 0 : index;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((int)value == -1)
        {
            return 0;
        }
        // Any index outside 0 to 2 other than -1 throws here.
        return _roles[(int)value];
    }

    private readonly string[] _roles =
    {
        "reader", "writer", "editor"
    };
}
