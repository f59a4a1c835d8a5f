/*
 * Turns a boolean error flag into a brush for a binding. True gives red (255, 80, 80). False, null
 * or any non-bool value gives grey (150, 150, 150). Conversion works one way only.
 */
using Avalonia.Controls.Shapes;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace BRADENOR.Converters
{
    public class ErrorColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            bool hasError = value is bool b && b;

            // Each call creates a new brush.
            return hasError
                ? new SolidColorBrush(Color.FromRgb(255, 80, 80))
                : new SolidColorBrush(Color.FromRgb(150, 150, 150));
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
