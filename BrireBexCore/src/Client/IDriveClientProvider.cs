/*
 * Looks up a drive client by client type or by drive name.
 */
namespace BrireBex.Core.Client;


public interface IDriveClientProvider
{
    IDriveClient Provide<T>() where T : IDriveClient;
    IDriveClient Provide(string name);
}
