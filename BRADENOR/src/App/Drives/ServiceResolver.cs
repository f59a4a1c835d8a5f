/*
 * Wraps an IServiceProvider with typed getters for app services. Each getter calls
 * GetRequiredService, so a service that is not registered throws InvalidOperationException instead
 * of returning null. Whether a getter returns a shared instance or a new one depends on how the
 * container registered that type. Several getter names differ from the type they return, so
 * callers should go by the return type.
 */
using BRADENOR.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using App.Providers;
using App.Configuration;
using Core;

namespace App.Drives
{
    public class ServiceResolver : AppServiceProvider
    {
        private readonly IServiceProvider serviceProvider;

        public ServiceResolver(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IContactManager GetContactManager()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<IContactManager>(serviceProvider);
        }

        public IMessageBus GetMessageBus()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<IMessageBus>(serviceProvider);
        }

        public FileManager GetApiSettings()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<FileManager>(serviceProvider);
        }

        /// <summary>
        /// Resolves the closed generic ILogger&lt;T&gt;, which the standard logging registration
        /// supplies for any T.
        /// </summary>
        public ILogger<T> GetLogger<T>()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<ILogger<T>>(serviceProvider);
        }

        public ILoggerFactory GetLoggerFactory()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<ILoggerFactory>(serviceProvider);
        }

        public IUserDataService GetUserProvider()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<IUserDataService>(serviceProvider);
        }

        public FileDialogService GetStorage()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<FileDialogService>(serviceProvider);
        }

        public ICacheService GetCache()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<ICacheService>(serviceProvider);
        }

        public INotificationService GetNotifications()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<INotificationService>(serviceProvider);
        }

        public INavigationService GetNavigation()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<INavigationService>(serviceProvider);
        }

        public CommandDispatcher GetConfiguration()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<CommandDispatcher>(serviceProvider);
        }

        public CertificateLocator GetScheduler()
        {
            return ServiceProviderServiceExtensions.GetRequiredService<CertificateLocator>(serviceProvider);
        }
    }
}
