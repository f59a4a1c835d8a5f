/*
 * Yields true only for a DriveFileEntity whose extension DriveFileExtensions accepts, and false
 * for any other value. Instance is a shared object, and Convert is virtual so subclasses can build
 * on its result.
 */
using System;
using System.Globalization;
using App.Configuration;
using Avalonia.Data.Converters;
using BrireBex.Core.Entity;

namespace BRADENOR.Converters;

public class SelsaviaFileConverter : IValueConverter
{
    public static readonly SelsaviaFileConverter Instance = new SelsaviaFileConverter();

    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is DriveFileEntity file && DriveFileExtensions.HasAcceptedExtension(file);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
