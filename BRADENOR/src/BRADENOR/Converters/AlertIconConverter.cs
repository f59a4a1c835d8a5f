/*
 * Maps an alert state string to a bitmap from the app's assets. Unknown states, non-strings and
 * null fall back to the error icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace BRADENOR.Converters;

public class AlertIconConverter : IValueConverter
{
    private static readonly Bitmap ErrorIcon = LoadBitmap("avares://SELSAVIA-UI/Assets/img/ic-alert.png");

    /// <summary>
    /// All bitmaps load once, when the type is first used, so a missing asset makes the type fail
    /// to initialize. The three verification-style keys load the same file into three separate
    /// Bitmap objects.
    /// </summary>
    private static readonly Dictionary<string, Bitmap> Icons = new Dictionary<string, Bitmap>
    {
        { "Error", ErrorIcon },
        { "Offline", LoadBitmap("avares://SELSAVIA-UI/Assets/img/offline.png") },
        { "Online", LoadBitmap("avares://SELSAVIA-UI/Assets/img/ic-online.png") },
        { "AccountNotVerified", LoadBitmap("avares://SELSAVIA-UI/Assets/img/icon-verification.png") },
        { "KemMigration", LoadBitmap("avares://SELSAVIA-UI/Assets/img/icon-verification.png") },
        { "Success", LoadBitmap("avares://SELSAVIA-UI/Assets/img/icon-verification.png") }
    };

    private static Bitmap LoadBitmap(string uri)
    {
        return new Bitmap(AssetLoader.Open(new Uri(uri)));
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The lookup is case-sensitive, so "Warning" or "error" get the error icon.
        if (value is string state && Icons.TryGetValue(state, out var icon))
            return icon;
        return ErrorIcon;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
