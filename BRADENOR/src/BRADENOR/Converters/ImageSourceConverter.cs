/*
 * Chooses one of four chevron bitmaps from two bound booleans, expanded and hovered. The bitmaps
 * load once, when the type is first used, and every binding shares them.
 */
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BRADENOR.Converters;

public class ImageSourceConverter : IMultiValueConverter
{
    static Bitmap LoadBitmap(string uri) => new Bitmap(AssetLoader.Open(new Uri(uri)));

    /// <summary>
    /// Each key joins the two flags' ToString texts in order, expanded first and hovered second.
    /// </summary>
    private static readonly Dictionary<string, Bitmap> Bitmaps = new()
    {
        { "TrueTrue", LoadBitmap("avares://SELSAVIA-UI/Assets/img/chevron_already_expanded_hover.png") },
        { "TrueFalse", LoadBitmap("avares://SELSAVIA-UI/Assets/img/chevron_already_expanded.png")      },
        { "FalseTrue", LoadBitmap("avares://SELSAVIA-UI/Assets/img/chevron_to_expand_hover.png")       },
        { "FalseFalse", LoadBitmap("avares://SELSAVIA-UI/Assets/img/chevron_to_expand.png")            },
    };

    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        // Exactly two values are required; otherwise, or when either value is not a boolean, the
        // result is null. For expanded true and hovered false the key is "TrueFalse".
        if (values.Count == 2)
        {
            if (values[0] is bool isExpanded && values[1] is bool isHovered)
            {
                return Bitmaps[isExpanded.ToString() + isHovered.ToString()];
            }
        }

        return null;
    }

    public object ConvertBack(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
