using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using App.Configuration;
using App.Localization2;
using App.Providers;
using SELSAVIA.Requestor.Requestor;
using LanroRen.Core.Interco;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace App.Drives;

/// <summary>
/// Caches decrypted groups for CacheDuration and owns every GroupInfo it hands out until Dispose.
/// </summary>
public sealed class GroupCatalog2 : GroupCatalogBase, IGroupFilter, IDisposable
{
  private readonly PairingContext context;
  private readonly HttpClient httpClient;
  private readonly EncryptionKey encryptionKey;
  private readonly IPairingProtocol protocol;
  private readonly ILogger logger;
  private readonly object sync = new object();
  private readonly List<GroupInfo> ownedGroups = new List<GroupInfo>();
  private Task<List<GroupInfo>> groupsTask;
  private DateTimeOffset lastFetch;
  private bool disposed;

  public GroupCatalog2(PairingContext context, HttpClient httpClient, EncryptionKey encryptionKey, IPairingProtocol protocol, ILogger logger)
  {
    this.context = context;
    this.httpClient = httpClient;
    this.encryptionKey = encryptionKey;
    this.protocol = protocol;
    this.logger = logger;
    this.CacheDuration = TimeSpan.FromMinutes(1.0);
  }

  public TimeSpan CacheDuration { get; set; }

  public IEnumerable<EncryptionKey> FilterGroups(IEnumerable<PublicKey> keys)
  {
    // Sync bridge for the filter interface; Task.Run keeps the awaited fetch off the caller's
    // context so blocking here does not deadlock it.
    List<EncryptionKey> groups = KeyHelpers.FilterByKeys((IEnumerable<EncryptionKey>) GroupCatalog2.RunSync((Func<Task<List<GroupInfo>>>) (() => this.GetGroupsTask())), keys);
    // An empty match refetches only once the cache is stale, so repeated misses cannot hammer the
    // server within CacheDuration.
    if (groups.Count > 0 || !this.IsStale())
      return (IEnumerable<EncryptionKey>) groups;
    return KeyHelpers.FilterByKeys((IEnumerable<EncryptionKey>) GroupCatalog2.RunSync((Func<Task<List<GroupInfo>>>) (() => this.ForceRefresh())), keys);
  }

  IEnumerable<EncryptionKey> IGroupFilter.ResolveRecipients(IEnumerable<PublicKey> items) => this.FilterGroups(items);

  private static List<GroupInfo> RunSync(Func<Task<List<GroupInfo>>> fetch) => Task.Run<List<GroupInfo>>(fetch).GetAwaiter().GetResult();

  private Task<List<GroupInfo>> GetGroupsTask()
  {
    lock (this.sync)
    {
      // A faulted fetch is retried only after staleness; a successful task is reused indefinitely
      // here, and only the empty-match path refreshes it.
      if (this.groupsTask == null || this.groupsTask.IsFaulted && this.IsStale())
        this.StartFetch();
      return this.groupsTask;
    }
  }

  private Task<List<GroupInfo>> ForceRefresh()
  {
    lock (this.sync)
    {
      this.StartFetch();
      return this.groupsTask;
    }
  }

  private bool IsStale()
  {
    lock (this.sync)
      return DateTimeOffset.UtcNow - this.lastFetch >= this.CacheDuration;
  }

  private void StartFetch()
  {
    // The timestamp is set at start, not completion, so staleness counts from when the fetch
    // began.
    this.lastFetch = DateTimeOffset.UtcNow;
    this.groupsTask = this.RefreshGroupsAsync();
  }

  private async Task<List<GroupInfo>> RefreshGroupsAsync()
  {
    List<GroupInfo> result = new List<GroupInfo>();
    if (this.context.ApiBaseUrl == null)
    {
      this.logger.LogInformation(StringTable.lW(), (object) this.context.GetPlatform());
      return result;
    }
    List<byte[]> encryptedGroups = new List<byte[]>();
    // A group whose key text is not base64 is logged and skipped; HTTP errors still fail the whole
    // fetch.
    foreach (GroupDto group in await this.FetchJsonAsync<List<GroupDto>>(StringTable.lw()))
    {
      if (group.KeyPublished)
      {
        string encoded = await this.FetchStringAsync(string.Format(StringTable.lX(), (object) Uri.EscapeDataString(group.Name)));
        try
        {
          encryptedGroups.Add(Convert.FromBase64String(encoded));
        }
        catch (FormatException ex)
        {
          this.logger.LogWarning((Exception) ex, StringTable.lx(), (object) group.Name, (object) this.context.GetPlatform());
        }
      }
    }
    try
    {
      // On a decrypt failure any groups already decoded are disposed before rethrowing, so nothing
      // leaks.
      this.DecryptGroups(encryptedGroups, result);
    }
    catch (Exception)
    {
      KeyHelpers.DisposeAll((IEnumerable<GroupInfo>) result);
      throw;
    }
    this.logger.LogInformation(StringTable.lY(), (object) this.context.GetPlatform(), (object) result.Count, (object) encryptedGroups.Count);
    bool isDisposed;
    // If Dispose ran during the fetch, the results are disposed here and an empty list returned,
    // so no key outlives the catalog.
    lock (this.sync)
    {
      isDisposed = this.disposed;
      if (!isDisposed)
        this.ownedGroups.AddRange((IEnumerable<GroupInfo>) result);
    }
    if (isDisposed)
    {
      KeyHelpers.DisposeAll((IEnumerable<GroupInfo>) result);
      return new List<GroupInfo>();
    }
    return result;
  }

  /// <summary>
  /// Repeats passes because a group may only decrypt with keys from groups decoded earlier; stops
  /// when a pass makes no progress, leaving undecryptable entries behind.
  /// </summary>
  private void DecryptGroups(List<byte[]> encryptedGroups, List<GroupInfo> groups)
  {
    GroupCatalog2.CachedGroupsFilter filter = new GroupCatalog2.CachedGroupsFilter(groups);
    bool flag = true;
    while (flag && encryptedGroups.Count > 0)
    {
      flag = false;
      // Iterates a copy because matches are removed from the list inside the loop.
      foreach (byte[] encrypted in new List<byte[]>((IEnumerable<byte[]>) encryptedGroups))
      {
        string str = GroupDecoder.ReadPrivateText(encrypted, this.encryptionKey, (IGroupFilter) filter);
        if (str != null)
        {
          groups.AddRange((IEnumerable<GroupInfo>) GroupDecoder.ReadAllKeys(str));
          encryptedGroups.Remove(encrypted);
          flag = true;
        }
      }
    }
  }

  public void Dispose()
  {
    List<GroupInfo> collection;
    lock (this.sync)
    {
      this.disposed = true;
      collection = new List<GroupInfo>((IEnumerable<GroupInfo>) this.ownedGroups);
      this.ownedGroups.Clear();
    }
    KeyHelpers.DisposeAll((IEnumerable<GroupInfo>) collection);
  }

  private async Task<T> FetchJsonAsync<T>(string url)
  {
    HttpResponseMessage response = await this.SendAsync(url);
    try
    {
      T obj = JsonSerializer.Deserialize<T>(await response.Content.ReadAsStringAsync(), PairingTransport.JsonOptions);
      // A JSON "null" body is rejected with InvalidDataException instead of returning null.
      if ((object) obj != null)
        return obj;
      throw new InvalidDataException(StringTable.lv() + url);
    }
    finally
    {
      if (response != null)
        ((IDisposable) response).Dispose();
    }
  }

  private async Task<string> FetchStringAsync(string url)
  {
    HttpResponseMessage httpResponseMessage = await this.SendAsync(url);
    try
    {
      string str = await httpResponseMessage.Content.ReadStringValueAsync();
      return str;
    }
    finally
    {
      if (httpResponseMessage != null)
        ((IDisposable) httpResponseMessage).Dispose();
    }
  }

  private Task<HttpResponseMessage> SendAsync(string url)
  {
    return PairingTransport.SendRequestAsync(this.httpClient, this.protocol, this.context, url);
  }

  private sealed class CachedGroupsFilter : IGroupFilter
  {
    private readonly List<GroupInfo> groups;

    public CachedGroupsFilter(List<GroupInfo> groups) => this.groups = groups;

    public IEnumerable<EncryptionKey> FilterGroups(IEnumerable<PublicKey> keys) => KeyHelpers.FilterByKeys((IEnumerable<EncryptionKey>) this.groups, keys);

    IEnumerable<EncryptionKey> IGroupFilter.ResolveRecipients(IEnumerable<PublicKey> items) => this.FilterGroups(items);
  }
}
