/*
 * A multi-binding converter that answers whether the second bound value is the
 * SELECT_CLOUD_PROVIDER step of SaveAccountSecretViewModel. The first bound value is ignored.
 */
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using BRADENOR.Models;
using BRADENOR.Services.CloudActions.Services;
using BRADENOR.ViewModels;
using System;
using System.Globalization;

namespace BRADENOR.Converters
{
    public class SaveKeyStepConverter : IMultiValueConverter
    {
        public object Convert(System.Collections.Generic.IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only an object[] list gets checked, and any other IList gives false. That array
            // needs at least two elements, and the second must be a StepIndexConstants value, or
            // the cast throws.
            if (values is object[] array)
                return (SaveAccountSecretViewModel.StepIndexConstants)values[1] == SaveAccountSecretViewModel.StepIndexConstants.SELECT_CLOUD_PROVIDER ? true : false;
            else return false;
        }
    }
}
