/*
 * Fetches a dictionary of license settings from a server URL taken from configuration, passes
 * every value through a decryptor, and keeps the result in memory and in an encrypted cache file
 * under the app data folder. GetLicenseDataAsync is the entry point. RefreshAsync reuses the
 * in-memory data while IsCacheValid accepts it; otherwise LoadSharedAsync runs one RequestAsync at
 * a time across all instances through a static task. A failed HTTP request starts a background
 * retry loop, held in reloadTask, one per instance. Message bus events set the server status,
 * which blocks requests in Incremental mode, and trigger loading the disk cache.
 */
using App.Configuration;
using App.Localization2;
using App.Providers;
using Core;
using BRADENOR.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace App.Drives
{
    public class LicenseClient : CertificateLocator
    {
        /// <summary>
        /// Static, so it is shared by every LicenseClient instance; it is non-null while a request
        /// is in flight and reset to null by a continuation once that request ends.
        /// </summary>
        private static Task<Dictionary<string, string>>? sharedLoadTask = null;
        private static readonly object sharedLoadLock = new();

        private readonly string serverUrl;
        private readonly IConnectionStore encryptor;

        /// <summary>
        /// Data collecté
        /// </summary>
        private Dictionary<string, string> collectedData;
        private HttpClient httpClient;
        private ILogger<LicenseClient> logger;

        public const string ValidityDurationKey = "validity_duration";
        public const string RefreshDateKey = "refresh_date";
        public const string OrganizationIdKey = "organizationId";

        /// <summary>
        /// Etat du serveur SELSAVIA du poste
        /// </summary>
        private SyncMode serverStatus;
        private IConfiguration configuration;
        /// <summary>
        /// Set by LoadCacheAsync; until then RequestAsync does not write server results to disk.
        /// </summary>
        private bool cacheLoaded;
        private DecryptorBase decryptor;
        private IUserDataService userDataService;
        private CertificateOptions certificateOptions;
        /// <summary>
        /// Serializes cache file reads and writes, and the creation of reloadTask.
        /// </summary>
        private readonly object cacheLock = new();
        /// <summary>
        /// Background retry loop started after a failed refresh; while it is set,
        /// GetLicenseDataAsync skips refreshing and returns collectedData as it stands.
        /// </summary>
        private Task? reloadTask;

        /// <summary>
        /// Constructor
        /// </summary>
        public LicenseClient(IMessageBus messageBus, IConfiguration config, IConnectionStore connectionStore, HttpClient client, ILogger<LicenseClient> log, DecryptorBase decryptorBase, IUserDataService userData, CertificateOptions options)
        {
            // RequestAsync sends a GET to this configured URL.
            serverUrl = config[StringTable.Km()];
            // When an account is unlocked, the encrypted cache file is loaded through
            // OnCacheChanged.
            messageBus.A<AccountUnlocked>(OnCacheChanged, null);
            encryptor = connectionStore;
            httpClient = client;
            logger = log;
            messageBus.A<ItemHolder>(OnServerStatusChanged, null);
            configuration = config;
            decryptor = decryptorBase;
            userDataService = userData;
            certificateOptions = options;
        }

        void UpdateServerStatus(ItemHolder message)
        {
            serverStatus = message.Item;
        }

        static string GetCachePath()
        {
            return Path.Combine(ProfilePathProvider.GetAppDataRootPath(), StringTable.KN());
        }

        /// <summary>
        /// Waits, then tries to refresh the data again until it succeeds.
        /// </summary>
        private async Task DelayedReloadAsync()
        {
            // Blocks the thread-pool thread that Task.Run gave it for 30 seconds before each
            // attempt.
            Thread.Sleep(30000);
            try
            {
                await RefreshAsync();
            }
            catch (Exception)
            {
                // Any failure waits another 30 seconds and tries again, so the loop ends only once
                // a RefreshAsync call completes.
                await DelayedReloadAsync();
            }
        }

        /// <summary>
        /// Get the data returned by the SELSAVIA server.
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, string>> GetLicenseDataAsync()
        {
            // While a retry loop is running, no refresh is attempted and the last known data,
            // possibly null, is returned.
            if (reloadTask == null)
            {
                try
                {
                    return await RefreshAsync();
                }
                catch (Exception)
                {
                    // RefreshAsync lets only HttpRequestException out of its load step, so this
                    // path covers network failures; other errors are logged there.
                    lock (cacheLock)
                    {
                        // Checked again inside the lock so that callers failing at the same time
                        // start just one loop.
                        if (reloadTask == null)
                        {
                            reloadTask = Task.Run(ReloadAsync);
                            // Clears reloadTask when the loop finishes, so later calls refresh
                            // directly again.
                            reloadTask.ContinueWith(ClearReloadTaskAsync);
                        }
                    }
                }
            }

            // After a failure this is the data held before the attempt, which may be stale or
            // null.
            return collectedData;
        }

        private async Task<Dictionary<string, string>> RefreshAsync()
        {
            // The held data is kept until its validity window expires or its organization ID no
            // longer matches the current profile certificate.
            if (!IsCacheValid(collectedData, userDataService?.GetProfile()?.Certificat))
            {
                try
                {
                    Dictionary<string, string> stash = new Dictionary<string, string>();
                    if (collectedData != null)
                    {
                        // Only user-set secure settings are carried over. RequestAsync adds them
                        // only where the server did not return the same key.
                        stash = collectedData.Where(t => Constants.SecureSettingsUserKeys.Contains(t.Key)).ToDictionary(t => t.Key, t => t.Value);
                    }
                    collectedData = await LoadSharedAsync(stash);
                }
                catch (HttpRequestException)
                {
                    // Rethrown so GetLicenseDataAsync can start the retry loop.
                    throw;
                }
                catch (Exception)
                {
                    // Other failures, such as a non-success status or Incremental mode, are
                    // logged, and the previous collectedData is returned unchanged.
                    logger.LogInformation(StringTable.Lu());
                }
            }
            return collectedData;
        }

        /// <summary>
        /// g is the data and h the certificate text. Example: refresh date three days ago, duration
        /// 7, so expiry is four days ahead and the data is valid if the organization matches; with
        /// duration 2 it expired a day ago and the result is false.
        /// </summary>
        public static bool IsCacheValid(Dictionary<string, string>? g, string? h)
        {
            string validityDuration = null;
            string refreshDate = null;

            // A null dictionary, or a missing duration or refresh date, makes the data invalid.
            if (g == null || !g.TryGetValue(StringTable.Kn(), out validityDuration) || !g.TryGetValue(StringTable.KO(), out refreshDate))
            {
                return false;
            }

            int intValidityDuration = 0;
            DateTime dateTimeRefreshDate = new();
            // DateTime.TryParse uses the current culture, which matches the
            // DateTime.Now.ToString() stamp written in RequestAsync.
            if (!int.TryParse(validityDuration, out intValidityDuration) || !DateTime.TryParse(refreshDate, out dateTimeRefreshDate))
            {
                return false;
            }
            if (dateTimeRefreshDate.AddDays(intValidityDuration) < DateTime.Now)
            {
                return false;
            }
            string orgId = null;
            // A missing or null organization ID falls back to a StringTable default before the
            // comparison.
            if (!g.TryGetValue(StringTable.KH(), out orgId) || orgId == null)
            {
                orgId = StringTable.aI();
            }
            string selsaviaId = CertificateHelper.GetSubjectOrganizationalUnit(h);
            // Ordinal, case-sensitive comparison; a null organizational unit from the certificate
            // gives false.
            if (!orgId.Equals(selsaviaId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the data returned by the SELSAVIA server, sharing a single request between callers.
        /// </summary>
        /// <returns></returns>
        private async Task<Dictionary<string, string>> LoadSharedAsync(Dictionary<string, string> stash)
        {
            // A caller that arrives while a request is running awaits that same task, and its own
            // stash is not used.
            if (sharedLoadTask != null)
            {
                return await sharedLoadTask;
            }

            Task<Dictionary<string, string>> task = null;
            lock (sharedLoadLock)
            {
                if (sharedLoadTask == null)
                {
                    // Only the stash of the caller that starts the request is sent into it.
                    sharedLoadTask = Task.Run(() => RequestAsync(stash));
                    task = sharedLoadTask;
                    // Reset on success or failure alike, so the next caller issues a fresh
                    // request.
                    sharedLoadTask.ContinueWith(t => sharedLoadTask = null);
                }
                else
                {
                    task = sharedLoadTask;
                }
            }
            return await task;
        }

        private async Task<Dictionary<string, string>> RequestAsync(Dictionary<string, string> stash)
        {
            // In Incremental status nothing is sent; RefreshAsync catches and logs this exception.
            if (serverStatus == SyncMode.Incremental)
                throw new Exception(StringTable.LV());
            var request = new HttpRequestMessage(HttpMethod.Get, serverUrl);
            string? certificate = userDataService?.GetProfile()?.Certificat;
            string id = CertificateHelper.GetSubjectOrganizationalUnit(certificate);
            // The two headers are added only when options and the user data service exist and the
            // certificate yields a non-empty organizational unit.
            if (certificateOptions != null && userDataService != null && !string.IsNullOrEmpty(id))
            {
                // The certificate text is sent as Base64 of its UTF-8 bytes.
                request.Headers.Add(StringTable.FS(), Convert.ToBase64String(Encoding.UTF8.GetBytes(certificate)));
                // A StringTable prefix followed by a token built from the RSA key pair in options,
                // the profile email and the organization ID.
                request.Headers.Add(StringTable.Fs(), StringTable.FT() + BackupKeyEncryptor.CreateTokenFromKeyPair(KeyPairExtensions.ToRsaKeyPair(certificateOptions), userDataService.GetProfile().Email, id));
            }
            logger.LogDebug(StringTable.Lv());
            var response = await httpClient.SendAsync(request);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var result = JsonSerializer.Deserialize<Dictionary<string, string>>(content);
                // Only values are decrypted; keys are kept as received.
                foreach (string key in result.Keys)
                {
                    result[key] = decryptor.A(result[key]);
                }
                // Stamped with local time in the current culture; IsCacheValid parses this stamp
                // to measure the validity window.
                result[StringTable.KO()] = DateTime.Now.ToString();
                // These three configuration values fill only keys the server did not return.
                DictionaryExtensions.AddIfAbsent(result, StringTable.LW(), configuration[StringTable.LW()]);
                DictionaryExtensions.AddIfAbsent(result, StringTable.Lw(), configuration[StringTable.Lw()]);
                DictionaryExtensions.AddIfAbsent(result, StringTable.LX(), configuration[StringTable.LX()]);
                // TryAdd keeps server values over stashed user settings that use the same key.
                foreach (var entry in stash)
                {
                    result.TryAdd(entry.Key, entry.Value);
                }

                // Writing only after LoadCacheAsync has run keeps the file on disk from being
                // replaced before it has been read.
                if (cacheLoaded)
                {
                    await SaveCacheAsync(result);
                }
                return result;
            }
            else
                throw new Exception(StringTable.Lx());
        }

        /// <summary>
        /// Persist check data to cache folder (encrypted).
        /// </summary>
        private async Task SaveCacheAsync(Dictionary<string, string> data)
        {
            // Null data is ignored and nothing is written.
            if (data != null)
            {
                lock (cacheLock)
                {
                    // The data is written as UTF-8 JSON, encrypted by the connection store with an
                    // empty public key array, and it replaces the whole file.
                    File.WriteAllBytes(GetCachePath(), encryptor.Encrypt(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(data, ProfilePathProvider.GetJsonOptions())), Array.Empty<PublicKey>()));
                    logger.LogDebug(StringTable.Ly());
                }
            }
        }

        /// <summary>
        /// Load the cache for check collect.
        /// </summary>
        /// <returns></returns>
        private async Task LoadCacheAsync()
        {
            // Set before the file check, so later server results are saved even when no file
            // exists yet.
            cacheLoaded = true;

            if (File.Exists(GetCachePath()))
            {
                lock (cacheLock)
                {
                    logger.LogDebug(StringTable.LU());
                    PublicKey[] packages;
                    // Replaces the in-memory data wholesale with the file contents; the packages
                    // output is not read.
                    collectedData = JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(
                        encryptor.Decrypt(File.ReadAllBytes(GetCachePath()), out packages)), ProfilePathProvider.GetJsonOptions());
                    logger.LogDebug(StringTable.LU());
                }
            }
            // If no cache found yet, but we already have a fresh collect (mémoire), persist it
            else if (collectedData != null)
            {
                // Started without awaiting it; it writes data that was fetched before the unlock.
                _ = SaveCacheAsync(collectedData);
            }
        }

        public async Task SetSettingAsync(string g, string? h)
        {
            // Only keys in SecureSettingsUserKeys may be set; any other key throws.
            if (Constants.SecureSettingsUserKeys.Contains(g))
            {
                // This may trigger a server refresh first, so the edit applies to current data.
                Dictionary<string, string> i = await GetLicenseDataAsync();
                // With no data, a null value does nothing; otherwise a new dictionary is created
                // holding just this entry.
                if (i == null)
                {
                    if (h != null)
                    {
                        i = new Dictionary<string, string>();
                        i[g] = h;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // A null value deletes the setting.
                    if (h == null)
                    {
                        i.Remove(g);
                    }
                    else
                    {
                        i[g] = h;
                    }
                }
                // Because RefreshAsync stashes these keys, the change survives the next refresh
                // unless the server returns the same key.
                collectedData = i;

                await SaveCacheAsync(collectedData);
            }
            else
                throw new Exception(StringTable.LY());
        }

        /// <summary>
        /// The load is started without awaiting it, so the handler returns at once.
        /// </summary>
        async void OnCacheChanged(AccountUnlocked message)
        {
            _ = LoadCacheAsync();
        }

        void OnServerStatusChanged(ItemHolder message)
        {
            UpdateServerStatus(message);
        }

        async Task ReloadAsync()
        {
            await DelayedReloadAsync();
        }

        /// <summary>
        /// Runs as the continuation of reloadTask, whatever the loop's outcome.
        /// </summary>
        async Task ClearReloadTaskAsync(Task task)
        {
            reloadTask = null;
        }
    }
}
