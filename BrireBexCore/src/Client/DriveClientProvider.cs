/*
 * Resolves drive clients from a service provider, either by client type or by a drive name mapped
 * to a drive type.
 */
namespace BrireBex.Core.Client;

public class DriveClientProvider : IDriveClientProvider
{
    private IServiceProvider _serviceProvider;
    private Dictionary<string, Type> _driveTypeByName;
    
    public DriveClientProvider(IServiceProvider serviceProvider, Dictionary<string, Type> driveTypeByName)
    {
        _serviceProvider = serviceProvider;
        _driveTypeByName = driveTypeByName;
    }
    
    public IDriveClient Provide<T>() where T: IDriveClient
    {
        return (IDriveClient) _serviceProvider.GetService(typeof(T));
    }

    public IDriveClient Provide(string name)
    {
        // An unregistered name throws KeyNotFoundException; a name mapped to type D resolves the
        // service IDriveClient<D>.
        var driveType = _driveTypeByName[name];
        var genericType = typeof(IDriveClient<>);
        var driveSpecificDriver = genericType.MakeGenericType(driveType);
        return (IDriveClient) _serviceProvider.GetService(driveSpecificDriver);
    }
}
