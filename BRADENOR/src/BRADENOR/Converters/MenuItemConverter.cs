/*
 * Decides whether a context-menu entry applies, using six required boolean states at indexes 0 to
 * 5 and an optional seventh flag. The converter parameter names the entry. Fewer than six values,
 * any non-boolean among the six, or an unknown entry name all give false.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;

namespace BRADENOR.Converters;

public class MenuItemConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (values.Count >= 6 &&
            values[0] is bool withCrypt && 
            values[1] is bool folder && 
            values[2] is bool hasConnection && 
            values[3] is bool hasClipboardItems && 
            values[4] is bool multiSelection && 
            values[5] is bool onlyOneIsSelected)
        {
            string key = parameter as string;

            // The seventh value counts only when it is present and true. A missing or non-boolean
            // seventh value counts as false.
            bool useRoom = values.Count > 6 && values[6] is bool b && b;

            // Each case is a separate rule. For instance, Delete needs only onlyOneIsSelected and
            // withCrypt, ignoring hasConnection, while Paste depends on hasClipboardItems alone.
            switch (key)
            {
                case "Encrypt":
                    return ((!withCrypt && hasConnection && (!onlyOneIsSelected || folder)) && !multiSelection);
                case "Decrypt":
                    return ((!withCrypt && hasConnection && (onlyOneIsSelected || folder)) && multiSelection && !useRoom);
                // Download and SaveAs use identical rules, so a change to one does not carry over
                // to the other.
                case "Download":
                    return ((folder && withCrypt && hasConnection && !onlyOneIsSelected));
                case "SaveAs":
                    return ((folder && withCrypt && hasConnection && !onlyOneIsSelected));
                case "Rename":
                    return ((onlyOneIsSelected  && withCrypt && hasConnection));
                case "Delete":
                    return ((onlyOneIsSelected && withCrypt));
                case "Share":
                    return (((onlyOneIsSelected && !folder) && withCrypt && hasConnection && !useRoom));
                case "Paste":
                    return (hasClipboardItems);
                case "Cut":
                    return ((onlyOneIsSelected && withCrypt));
                case "MultiSelection":
                    return ((multiSelection && withCrypt));
                case "SeparatorVisibility":
                    return ((!multiSelection && withCrypt));
                case "CryptFor":
                    return ((!onlyOneIsSelected && folder && withCrypt));
                default:
                    return false;
            }
        }
        return false;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException("ConvertBack is not supported.");
    }

}
