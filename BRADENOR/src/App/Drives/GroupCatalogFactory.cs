using System.Net.Http;
using App.Configuration;
using LanroRen.Core.Interco;
using Microsoft.Extensions.Logging;

namespace App.Drives;

/// <summary>
/// Builds one GroupCatalog2 per pairing context, all sharing this factory's HttpClient, key,
/// protocol and logger; callers own and must dispose each catalog.
/// </summary>
public sealed class GroupCatalogFactory : IMessageResponder
{
  private readonly HttpClient httpClient;
  private readonly EncryptionKey encryptionKey;
  private readonly IPairingProtocol protocol;
  private readonly ILogger<GroupCatalog2> logger;

  public GroupCatalogFactory(HttpClient httpClient, EncryptionKey encryptionKey, IPairingProtocol protocol, ILogger<GroupCatalog2> logger)
  {
    this.httpClient = httpClient;
    this.encryptionKey = encryptionKey;
    this.protocol = protocol;
    this.logger = logger;
  }

  public GroupCatalogBase Respond(PairingContext context) => (GroupCatalogBase) new GroupCatalog2(context, this.httpClient, this.encryptionKey, this.protocol, (ILogger) this.logger);
}
