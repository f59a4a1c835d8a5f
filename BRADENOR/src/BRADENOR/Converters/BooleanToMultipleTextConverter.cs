/*
 * Multi-value converter that chooses a text by a boolean: values[0] is the flag, values[1] the
 * text for true, values[2] the text for false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace BRADENOR.Converters;

public class BooleanToMultipleTextConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.Count < 3)
            return string.Empty;

        // A non-bool flag or a non-string text gives an empty string. Values past the third are
        // ignored.
        if (values[0] is bool flag && values[1] is string trueText && values[2] is string falseText)
            return flag ? trueText : falseText;

        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
