/*
 * Tells whether a bound BridgeStep equals the step named in the converter parameter, returning a
 * boxed bool.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using BRADENOR.ViewModels;

namespace BRADENOR.Converters;

public class BridgeStepConverter : IValueConverter
{
    public static readonly BridgeStepConverter Instance = new BridgeStepConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any failure is caught and reported as false: a value that is not a BridgeStep, or a
        // parameter that is null or names no step. The name match is case-sensitive.
        try
        {
            var step = (BridgePopupViewModel.BridgeStep)value;
            return (BridgePopupViewModel.BridgeStep)Enum.Parse(typeof(BridgePopupViewModel.BridgeStep), parameter as string) == step;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
