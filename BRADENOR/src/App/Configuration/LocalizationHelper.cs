/*
 * Maps keys and exception types to text from an embedded resource set. Exceptions are looked up by
 * their runtime type name. When that lookup gives null, the generic LocalizedStrings message is
 * used instead.
 */
using App.Localization2;
using BrireBex.Core.Exceptions;
using Microsoft.Extensions.Logging;
using System;
using System.Resources;

namespace App.Configuration
{
    public class LocalizationHelper
    {
        public static string Localize(string key)
        {
            if (_resourceManager != null)
            {
                return _resourceManager.GetString(key);
            }
            return key;
        }

        public static string LocalizeException(ApimException exception)
        {
            return LocalizeByType(exception) ?? LocalizedStrings.Cx();
        }

        public static string LocalizeAndLog(ApimException exception, ILogger logger)
        {
            logger.LogInformation(exception, StringTable.Ft(), exception.GetType().Name);
            return LocalizeException(exception);
        }

        public static string LocalizeByType<T>(T value)
        {
            // This uses the runtime type, so a derived exception is looked up by its own name. A
            // null value throws NullReferenceException.
            Type type = value.GetType();
            if (type != null)
            {
                return Localize(type.Name);
            }
            return null;
        }

        private static readonly ResourceManager _resourceManager = new ResourceManager(StringTable.aZ(), typeof(LocalizationHelper).Assembly);
    }
}
