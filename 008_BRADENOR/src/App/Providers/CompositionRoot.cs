using App.Drives;
using BrireBex.Core.Client;
using Drive;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace App.Providers
{
    /// <summary>
    /// Creates the program's services: the drive clients and the application services.
    /// </summary>
    public static partial class CompositionRoot
    {
        public static IServiceProvider Build()
        {
            var services = new ServiceCollection();
            var driveTypeByName = new Dictionary<string, Type>();
            services.AddLogging();
            services.AddSingleton<IDriveClientProvider>(provider => new DriveClientProvider(provider, driveTypeByName));
            services.AddTransient<IDriveClient<ILocalDriveType>, LocalDriveClient>();
            driveTypeByName[ILocalDriveType.DesktopName] = typeof(ILocalDriveType);
            AddScreens(services);
            return services.BuildServiceProvider();
        }
    }
}
