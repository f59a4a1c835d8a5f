/*
 * Wraps DriveTypeConverter's icon lookup for a drive name and returns null when the lookup throws.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

public class DriveMailToIconConverter : IValueConverter
{
    private readonly DriveTypeConverter _driveTypeConverter = new DriveTypeConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A non-string value becomes a null drive name, which is still passed to GetDriveIcon.
        string drive = value as string;
        try
        {
            return _driveTypeConverter.GetDriveIcon(drive);
        }
        catch
        {
            return null;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Converting back is handed entirely to DriveTypeConverter.
        return _driveTypeConverter.ConvertBack(value, targetType, parameter, culture);
    }
}
