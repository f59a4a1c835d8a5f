using System;
using System.Globalization;
using Avalonia.Data.Converters;
using BrireBex.Core.Entity;

namespace BRADENOR.Converters;

/// <summary>
/// True for a file of the user's own drive: a file that nobody shared with the user.
/// </summary>
public class UserFileEntityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is DriveFileEntity file && !file.IsFolder && !file.IsShared;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// True for a file another user shared: a shared file that names its owner.
/// </summary>
public class OtherUserFileEntityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is DriveFileEntity file && !file.IsFolder && file.IsShared && !string.IsNullOrEmpty(file.OwnerMail);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// True for a folder another user shared: a shared folder that names its owner.
/// </summary>
public class OtherUserFolderEntityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is DriveFileEntity file && file.IsFolder && file.IsShared && !string.IsNullOrEmpty(file.OwnerMail);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
