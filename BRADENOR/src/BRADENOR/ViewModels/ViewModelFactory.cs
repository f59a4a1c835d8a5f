/*
 * Resolves routable view models from the dependency-injection container so that their dependencies
 * are injected. GetRequiredService throws when the type is not registered.
 */
using System;
using ReactiveUI;
using Microsoft.Extensions.DependencyInjection;

namespace BRADENOR.ViewModels
{
    public class ViewModelFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public ViewModelFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public T Create<T>() where T : IRoutableViewModel
        {
            return _serviceProvider.GetRequiredService<T>();
        }
    }
}
