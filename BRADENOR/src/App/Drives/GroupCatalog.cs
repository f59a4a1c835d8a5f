using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using Core;
using SELSAVIA.Requestor.Requestor;
using BRADENOR.Models;
using Microsoft.Extensions.Logging;
using Org.BouncyCastle.Crypto;

namespace App.Drives;

/// <summary>
/// Keeps the user's group list and, per group, the decrypted password entries fetched from the
/// server, with shared state guarded by _gate. A generation counter lets any load that finishes
/// after a reset drop its result instead of writing stale data.
/// </summary>
public class GroupCatalog : IGroupService, IGroupFilter
{
    private readonly IHttpRequestor _requestor;
    private readonly IRequestAuthenticator _requestAuthenticator;
    private readonly IUserDataService _userDataService;
    private readonly IConnectionStore _keyDecryptor;
    private readonly IMessageBus _eventBus;
    private readonly ILogger<GroupCatalog> _logger;
    /// <summary>
    /// Incremented by every ResetState. Loads capture it before awaiting and compare it afterwards,
    /// so a result from an earlier generation is discarded.
    /// </summary>
    private int _lifecycleGeneration;
    /// <summary>
    /// Set only when a load by a logged-in user failed (HTTP error, null JSON or exception).
    /// GetGroupsAsync checks it to start a retry.
    /// </summary>
    private volatile bool _groupsUnavailable;
    /// <summary>
    /// Replaced as a whole list rather than mutated, so SnapshotGroups can read it without the
    /// lock. Volatile makes the new reference visible to other threads.
    /// </summary>
    private volatile IReadOnlyList<Group> _groups = Array.Empty<Group>();
    /// <summary>
    /// Task of the most recent load. It starts completed, so GetGroupsAsync returns the empty list
    /// before any load has run.
    /// </summary>
    private Task _initialiseTask = Task.CompletedTask;
    /// <summary>
    /// Cache keyed by group name. A present key means that group's entries were fetched in the
    /// current generation.
    /// </summary>
    private readonly Dictionary<string, List<GroupInfo>> _passwordsByGroup = new();
    /// <summary>
    /// Holds every cached entry, and survives ResetState until OnCacheReset takes and disposes the
    /// entries.
    /// </summary>
    private readonly List<GroupInfo> _allPasswords = [];
    private readonly object _gate = new();

    public GroupCatalog(IHttpRequestor requestor, IRequestAuthenticator requestAuthenticator, IUserDataService userDataService, IConnectionStore keyDecryptor, IMessageBus eventBus, ILogger<GroupCatalog> logger)
    {
        _requestor = requestor;
        _requestAuthenticator = requestAuthenticator;
        _userDataService = userDataService;
        _keyDecryptor = keyDecryptor;
        _eventBus = eventBus;
        _logger = logger;
        eventBus.A<AccountUnlocked>(OnSessionChanged, null);
        eventBus.A<CertificateAdded>(OnKeysChanged, null);
        eventBus.A<CacheResetMessage>(OnCacheReset, null);
    }

    public IReadOnlyList<Group> SnapshotGroups() => _groups;

    public bool IsGroupsUnavailable => _groupsUnavailable;

    /// <summary>
    /// Waits for the current load. If that load left the unavailable flag set, it retries once
    /// through EnsureInitialised and returns whatever list that retry leaves, which is empty if the
    /// retry also fails.
    /// </summary>
    public async Task<IReadOnlyList<Group>> GetGroupsAsync()
    {
        await _initialiseTask;
        if (_groupsUnavailable)
            await EnsureInitialised();
        return _groups;
    }

    /// <summary>
    /// Starts a new load unconditionally and outside the lock, replacing the stored task. A load
    /// still running keeps going, but its result is dropped because its generation is stale.
    /// </summary>
    public Task Refresh()
    {
        _initialiseTask = DoInitialise();
        return _initialiseTask;
    }

    /// <summary>
    /// Under _gate, starts a load only when none is running, so concurrent callers that see the
    /// unavailable flag share one retry instead of each resetting state.
    /// </summary>
    private Task EnsureInitialised()
    {
        lock (_gate)
        {
            if (_initialiseTask.IsCompleted)
                _initialiseTask = DoInitialise();
            return _initialiseTask;
        }
    }

    /// <summary>
    /// True only when the group's entries are cached in the current generation. The lookup goes by
    /// name, not by Group instance.
    /// </summary>
    public bool HasMembers(Group g)
    {
        lock (_gate)
            return _passwordsByGroup.ContainsKey(g.Name);
    }

    /// <summary>
    /// Loads entries for every group whose key is published. It returns false if any such fetch
    /// fails or is discarded, while unpublished groups are skipped without affecting the result.
    /// Already-cached groups return at once from LoadSinglePassword.
    /// </summary>
    public async Task<bool> LoadAllMembersAsync()
    {
        var groups = await GetGroupsAsync();
        _logger.LogInformation("GroupManager.RefreshPasswords: refreshing passwords for {Count} group(s)", groups.Count);
        var allSuccessful = true;
        foreach (var group in groups)
        {
            if (!group.KeyPublished) { _logger.LogInformation("GroupManager.RefreshPasswords: skipping group '{Name}' — key not published", group.Name); continue; }

            var result = await LoadSinglePassword(group);
            if (result == null) allSuccessful = false;
        }
        _logger.LogInformation("GroupManager.RefreshPasswords: refresh complete, allSuccessful={AllSuccessful}", allSuccessful);
        return allSuccessful;
    }

    public IEnumerable<EncryptionKey> ResolveMembers(IEnumerable<PublicKey> keys)
    {
        // Task.Run starts the async work on the thread pool, so its awaits do not resume on the
        // caller's context while the caller blocks here.
        return Task.Run(() => ResolveMembersAsync(keys)).GetAwaiter().GetResult();
    }

    IEnumerable<EncryptionKey> IGroupFilter.ResolveRecipients(IEnumerable<PublicKey> items) => ResolveMembers(items);

    /// <summary>
    /// First loads, or reads from cache, the entries of groups whose public key matches a given
    /// key. Then it appends any cached entries that KeyHelpers.FilterByKeys selects for those keys.
    /// Example: a key matching group A's public key yields A's entries in the first loop; if B's
    /// entries are cached and pass the filter, they are added after them.
    /// </summary>
    private async Task<List<EncryptionKey>> ResolveMembersAsync(IEnumerable<PublicKey> keys)
    {
        var result = new List<EncryptionKey>();

        var groups = await GetGroupsAsync();
        foreach (var group in SelectGroupsByKeys(groups, keys))
        {
            var data = await LoadSinglePassword(group);
            if (data != null)
                result.AddRange(data);
        }

        foreach (var item in KeyHelpers.FilterByKeys(GetCachedPasswords(), keys))
        {
            // Contains uses the type's equality, so an entry already added by the first loop is
            // not added twice.
            if (!result.Contains(item))
                result.Add(item);
        }

        return result;
    }

    /// <summary>
    /// Copies under the lock so callers can iterate without holding _gate while other threads
    /// change the cache.
    /// </summary>
    private List<EncryptionKey> GetCachedPasswords()
    {
        var result = new List<EncryptionKey>();
        lock (_gate)
        {
            foreach (var list in _passwordsByGroup.Values)
            {
                result.AddRange(list);
            }
        }
        return result;
    }

    /// <summary>
    /// Clears all state and bumps the generation before anything else. After the fetch, the result
    /// is applied only if no other reset happened meanwhile. The final GroupsChanged step runs on
    /// success, failure and discard alike, but is skipped for a logged-out user.
    /// </summary>
    private async Task DoInitialise()
    {
        var generation = ResetState();
        // Logged out: the reset has already left no groups and the unavailable flag false.
        if (!_userDataService.IsLoggedIn())
            return;

        var loadedGroups = await LoadGroups();

        lock (_gate)
        {
            if (generation != _lifecycleGeneration)
            {
                _logger.LogInformation("GroupManager.Initialise: lifecycle changed during load — discarding result");
            }
            else if (loadedGroups == null)
            {
                _groupsUnavailable = true;
            }
            else
            {
                _groups = loadedGroups;
                _logger.LogInformation("GroupManager.Initialise: loaded {Count} group(s)", loadedGroups.Count);
            }
        }

        _eventBus.A<GroupsChanged>(new GroupsChanged());
    }

    /// <summary>
    /// Returns null on a non-success status, null JSON or any exception, so callers need one check
    /// for every kind of failure.
    /// </summary>
    private async Task<List<Group>?> LoadGroups()
    {
        try
        {
            using var response = await _requestor.GetUserGroups(_requestAuthenticator);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning("GroupManager.LoadGroups: GetUserGroups returned {Status}", response.StatusCode);
                return null;
            }

            var userGroups = JsonSerializer.Deserialize<List<GroupDto>>(await response.Content.ReadAsStringAsync(), ProfilePathProvider.GetJsonOptions());

            if (userGroups == null)
            {
                _logger.LogWarning("GroupManager.LoadGroups: deserialization returned null");
                return null;
            }

            return childrenToGroups(userGroups);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GroupManager.LoadGroups: failed to load groups");
            return null;
        }
    }

    /// <summary>
    /// Compares each parsable key with each group's parsed public key and keeps each group once, in
    /// first-match order. Unparsable keys and groups without a parsed key are ignored.
    /// </summary>
    private static List<Group> SelectGroupsByKeys(IReadOnlyList<Group> groups, IEnumerable<PublicKey> keys)
    {
        var res = new List<Group>();

        foreach (var key in keys)
        {
            var parsedKey = KeyHelpers.ParsePublicKey(key.GetKey());
            if (parsedKey == null) continue;

            foreach (var group in groups)
            {
                // For a group with no key, ?.Equals gives null, and == true turns that into false.
                if (group.PublicKey?.Equals(parsedKey) == true
                    && !res.Contains(group))
                    res.Add(group);
            }
        }

        return res;
    }

    /// <summary>
    /// Returns cached entries without fetching. Otherwise it records the generation and fetches
    /// outside the lock, so the HTTP call does not block other users of _gate. It stores the result
    /// only if no reset happened meanwhile. Failed fetches are not cached, so the next call
    /// retries.
    /// </summary>
    private async Task<List<GroupInfo>?> LoadSinglePassword(Group group)
    {
        int generation;
        lock (_gate)
        {
            if (_passwordsByGroup.TryGetValue(group.Name, out var cached))
                return cached;
            generation = _lifecycleGeneration;
        }

        var data = await FetchSinglePassword(group);
        if (data == null) return null;

        // Discard data if the state was reset while fetching
        lock (_gate)
        {
            if (generation != _lifecycleGeneration)
            {
                _logger.LogInformation("GroupManager.LoadSinglePassword: lifecycle changed during fetch for '{Name}' — discarding result", group.Name);
                // Disposed here because these entries are neither cached nor returned.
                KeyHelpers.DisposeAll(data);
                return null;
            }

            _passwordsByGroup[group.Name] = data;
            // Also added to _allPasswords so OnCacheReset can dispose them even after ResetState
            // has cleared the per-group map.
            _allPasswords.AddRange(data);
        }
        _logger.LogInformation("GroupManager.LoadSinglePassword: group '{Name}' published {Count} passwords", group.Name, data.Count);
        _eventBus.A<GroupsChanged>(new GroupsChanged());
        return data;
    }

    /// <summary>
    /// Base64-decodes the response body, decrypts it through _keyDecryptor and parses the UTF-8
    /// JSON into entries. Returns null on 401 or 403 (after creating an
    /// AccountCertificationRequiredEvent), on other HTTP failures, on an empty parse and on any
    /// exception, including invalid base64.
    /// </summary>
    private async Task<List<GroupInfo>?> FetchSinglePassword(Group group)
    {
        try
        {
            string content;
            using (var response = await _requestor.GetGroupKey(_requestAuthenticator, group.Name))
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _logger.LogWarning("GroupManager.LoadSinglePassword: GetGroupKey returned {Status} for group '{Name}', triggering re-auth", group.Name, response.StatusCode);
                    _eventBus.A<AccountCertificationRequiredEvent>(new AccountCertificationRequiredEvent(LocalizedStrings.e()));
                    return null;
                }

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning("GroupManager.LoadSinglePassword: GetGroupKey returned {StatusCode} for group '{Name}'", group.Name, response.StatusCode);
                    return null;
                }

                // Read inside the using block because the response and its content are disposed at
                // the block's end.
                content = await response.Content.ReadStringValueAsync();
            }

            var bytes = Convert.FromBase64String(content);
            var decryptedJson = System.Text.Encoding.UTF8.GetString(_keyDecryptor.Decrypt(bytes, out PublicKey[] _));
            _logger.LogDebug("GroupManager.LoadSinglePassword: decrypted response for group '{Name}'", group.Name);

            var data = GroupDecoder.ReadAllKeys(decryptedJson);
            // An empty result counts as failure, so the group is not cached with no entries and a
            // later call tries again.
            if (data.Count == 0)
            {
                _logger.LogWarning("GroupManager.LoadSinglePassword: no valid passwords found for group '{Name}', keys: {Keys}", group.Name, KeyHelpers.ExtractJsonKeys(decryptedJson));
                return null;
            }

            return data;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GroupManager.LoadSinglePassword: failed for group '{Name}'", group.Name);
            return null;
        }
    }

    /// <summary>
    /// Builds one Group per DTO in server order, keeping the raw key string next to the parsed key,
    /// which may be null.
    /// </summary>
    private List<Group> childrenToGroups(List<GroupDto> children)
    {
        var groups = new List<Group>(children.Count);
        foreach (var child in children)
        {
            groups.Add(new Group(child.Name, child.KeyPublished, child.PubKey, PubKeyFromDto(child)));
        }
        return groups;
    }

    private AsymmetricKeyParameter? PubKeyFromDto(GroupDto child)
    {
        var result = KeyHelpers.ParsePublicKey(child.PubKey);
        // Warns only when a non-empty key fails to parse. A group without a key gets null
        // silently.
        if (result == null && !string.IsNullOrEmpty(child.PubKey))
            _logger.LogWarning("GroupManager.CreateGroup: unable to parse public key for group '{Name}', password decryption will not be possible for this group", child.Name);
        return result;
    }

    /// <summary>
    /// Bumps the generation and clears the groups, the flag and the per-group cache under _gate. It
    /// returns the new generation for the caller to compare later, and leaves _allPasswords
    /// untouched.
    /// </summary>
    private int ResetState()
    {
        lock (_gate)
        {
            _lifecycleGeneration++;
            _groups = Array.Empty<Group>();
            _groupsUnavailable = false;
            _passwordsByGroup.Clear();
            return _lifecycleGeneration;
        }
    }

    private async void OnSessionChanged(AccountUnlocked e)
    {
        // The caller of this handler does not wait for the reload to finish.
        await Refresh();
    }

    private async void OnKeysChanged(CertificateAdded e)
    {
        await Refresh();
    }

    /// <summary>
    /// Resets and takes all entries within one lock scope, so no fetch can store entries between
    /// the two steps. The nested locks re-enter on the same thread. Disposal happens after the lock
    /// is released.
    /// </summary>
    private void OnCacheReset(CacheResetMessage e)
    {
        List<GroupInfo> removed;
        lock (_gate)
        {
            ResetState();
            removed = TakeAllPasswords();
        }
        KeyHelpers.DisposeAll(removed);
        _eventBus.A<GroupsChanged>(new GroupsChanged());
    }

    private List<GroupInfo> TakeAllPasswords()
    {
        lock (_gate)
        {
            var taken = new List<GroupInfo>(_allPasswords);
            _allPasswords.Clear();
            return taken;
        }
    }
}
