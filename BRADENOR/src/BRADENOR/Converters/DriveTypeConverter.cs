/*
 * Maps drive-kind keys to display names for bindings, maps names back to keys, and keeps a
 * separate static table of SVG icons for each key. LoadIcons must run before any call to
 * GetDriveIcon, because the icon table stays null until then and the lookup would throw.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Svg.Skia;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BRADENOR.Converters;


public class DriveTypeConverter : IValueConverter
{
    private Dictionary<string, string> dic = new Dictionary<string, string>()
    {
        {"MSOneDrive", "MS OneDrive"},
        {"GoogleDrive", "Google Drive"},
        {"Desktop", "Desktop"},
        {"Nextcloud", "Nextcloud"},
        {"Nuage", "Nuage"},
    };


    static private Dictionary<string, IImage> Icons = null;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string str = value as string;

        // A null value makes the indexer throw ArgumentNullException, and an unknown key throws
        // KeyNotFoundException. Both are caught and give null, so "Nuage" gives "Nuage" but
        // "Other" gives null.
        try
        {
            return dic[str];
        }
        catch
        {
            return null;
        }
    }
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is DriveInfo drive)
        {
            // Takes the first entry whose display name equals the drive's Name. With no match,
            // FirstOrDefault yields a default pair whose Key is null.
            return dic.FirstOrDefault(x => x.Value == drive.Name).Key;
        }
        return null;
    }

    static public void LoadIcons()
    {
        // Each call builds a new table, so calling it again reloads every icon.
        Icons = new Dictionary<string, IImage>()
        {
            {"MSOneDrive", LoadSvg("avares://SELSAVIA-UI/Assets/img/OneDrive.svg") },
            {"GoogleDrive", LoadSvg("avares://SELSAVIA-UI/Assets/img/GoogleDrive.svg") },
            {"Desktop", LoadSvg("avares://SELSAVIA-UI/Assets/img/Desktop.svg")},
            {"Nextcloud", LoadSvg("avares://SELSAVIA-UI/Assets/img/Nextcloud.svg")},
            {"Nuage", LoadSvg("avares://SELSAVIA-UI/Assets/img/Nuage.svg")}
        };
    }


    public IImage GetDriveIcon(string driveName)
    {
        // Unknown names return null instead of throwing.
        return Icons.TryGetValue(driveName, out var icon) ? icon : null;
    }
    static SvgImage LoadSvg(string uri)
    {
        var img = new SvgImage();
        img.Source = SvgSource.Load(uri, null);
        return img;
    }
}
