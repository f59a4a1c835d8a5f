// Stand-in for the unavailable NetSparkleUpdater package: the update loop. It reads the appcast
// (a Sparkle RSS feed) through the AppCastDataDownloader it is given, picks the newest item above
// the installed version, reports it, and in DownloadNoInstall mode downloads it with the
// UpdateDownloader, checks its signature and reports the downloaded file.
using System.ComponentModel;
using System.Xml.Linq;
using NetSparkleUpdater.Configurations;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater
{
    public class SparkleUpdater : IDisposable
    {
        private static readonly XNamespace SparkleNs = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private readonly string _appCastUrl;
        private readonly ISignatureVerifier _signatureVerifier;
        private Timer _timer;

        public SparkleUpdater(string appCastUrl, ISignatureVerifier signatureVerifier)
        {
            _appCastUrl = appCastUrl;
            _signatureVerifier = signatureVerifier;
        }

        /// <summary>
        /// This stub never reads UIFactory, RelaunchAfterUpdate or CustomInstallerArguments,
        /// whereas the library uses them for its windows, relaunching and the installer.
        /// </summary>
        public object UIFactory { get; set; }
        public UserInteractionMode UserInteractionMode { get; set; }
        public bool RelaunchAfterUpdate { get; set; }
        public string CustomInstallerArguments { get; set; }
        public IUpdateDownloader UpdateDownloader { get; set; }
        public IAppCastDataDownloader AppCastDataDownloader { get; set; }
        public Configuration Configuration { get; set; }

        public event UpdateDetected UpdateDetected;
        public event DownloadedEvent DownloadFinished;

        /// <summary>Checks now (when asked) and then every checkFrequency.</summary>
        public async Task StartLoop(bool doInitialCheck, TimeSpan checkFrequency)
        {
            if (doInitialCheck)
                await CheckForUpdatesAsync();
            _timer = new Timer(_ => _ = CheckForUpdatesAsync(), null, checkFrequency, checkFrequency);
        }

        /// <summary>The newest update above the installed version, or null.</summary>
        public async Task<AppCastItem> CheckForUpdatesAsync()
        {
            Configuration?.Reload();
            string feed = await AppCastDataDownloader.DownloadAndGetAppCastDataAsync(_appCastUrl);
            AppCastItem latest = ReadItems(feed)
                .Where(item => CompareVersions(item.Version, Configuration?.InstalledVersion) > 0)
                .OrderByDescending(item => item.Version, Comparer<string>.Create(CompareVersions))
                .FirstOrDefault();
            if (latest == null)
                return null;
            UpdateDetected?.Invoke(this, new UpdateDetectedEventArgs { LatestVersion = latest });
            // DownloadAndInstall only downloads here, just as DownloadNoInstall does, whereas the
            // library would also start the installer.
            if (UserInteractionMode != UserInteractionMode.NotSilent && UpdateDownloader != null)
                await DownloadAsync(latest);
            return latest;
        }

        private async Task DownloadAsync(AppCastItem item)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(item.DownloadLink).LocalPath));
            var completed = new TaskCompletionSource<AsyncCompletedEventArgs>();
            AsyncCompletedEventHandler handler = (_, e) => completed.TrySetResult(e);
            UpdateDownloader.DownloadFileCompleted += handler;
            try
            {
                await UpdateDownloader.DownloadFile(new Uri(item.DownloadLink), path);
                AsyncCompletedEventArgs result = await completed.Task;
                if (result.Error != null || result.Cancelled)
                    return;
            }
            finally
            {
                UpdateDownloader.DownloadFileCompleted -= handler;
            }
            if (_signatureVerifier != null && !_signatureVerifier.VerifySignature(item.DownloadSignature, File.ReadAllBytes(path)))
            {
                File.Delete(path);
                return;
            }
            DownloadFinished?.Invoke(this, path);
        }

        private static IEnumerable<AppCastItem> ReadItems(string feed)
        {
            var document = XDocument.Parse(feed);
            foreach (XElement item in document.Descendants("item"))
            {
                XElement enclosure = item.Element("enclosure");
                if (enclosure == null)
                    continue;
                string version = (string)enclosure.Attribute(SparkleNs + "version") ?? (string)item.Element(SparkleNs + "version");
                string link = (string)enclosure.Attribute("url");
                if (version == null || link == null)
                    continue;
                yield return new AppCastItem
                {
                    Version = version,
                    DownloadLink = link,
                    DownloadSignature = (string)enclosure.Attribute(SparkleNs + "edSignature") ?? (string)enclosure.Attribute(SparkleNs + "signature")
                };
            }
        }

        /// <summary>Compares the dotted numbers of two versions, then what follows a '-'.</summary>
        private static int CompareVersions(string a, string b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            string[] pa = a.Split('-', 2), pb = b.Split('-', 2);
            int result = Version.TryParse(pa[0], out var va) && Version.TryParse(pb[0], out var vb) ? va.CompareTo(vb) : string.CompareOrdinal(pa[0], pb[0]);
            if (result != 0)
                return result;
            long.TryParse(pa.Length > 1 ? pa[1] : "0", out long sa);
            long.TryParse(pb.Length > 1 ? pb[1] : "0", out long sb);
            return sa.CompareTo(sb);
        }

        public void Dispose() => _timer?.Dispose();
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>Checks Ed25519 signatures (Base64) with a Base64 public key.</summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        private readonly SecurityMode _mode;
        private readonly byte[] _publicKey;

        public Ed25519Checker(SecurityMode mode, string publicKeyFile, string publicKey)
        {
            _mode = mode;
            string key = !string.IsNullOrWhiteSpace(publicKey) ? publicKey
                : publicKeyFile != null && File.Exists(publicKeyFile) ? File.ReadAllText(publicKeyFile).Trim() : null;
            _publicKey = string.IsNullOrWhiteSpace(key) ? null : Convert.FromBase64String(key);
        }

        public bool VerifySignature(string signature, byte[] data)
        {
            if (_mode == SecurityMode.Unsafe || (_mode == SecurityMode.UseIfPossible && _publicKey == null))
                return true;
            if (_publicKey == null || string.IsNullOrWhiteSpace(signature))
                return false;
            var signer = new Ed25519Signer();
            signer.Init(false, new Ed25519PublicKeyParameters(_publicKey, 0));
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(Convert.FromBase64String(signature));
        }
    }
}
