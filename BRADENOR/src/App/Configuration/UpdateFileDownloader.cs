/*
 * Downloads NetSparkle update files over HTTP to a given path, signing each request through the
 * optional authenticator. DownloadFile raises DownloadStarted, streams the response body to disk,
 * then reports the outcome through DownloadFileCompleted. Any exception is carried in the event
 * arguments instead of being thrown. The busy and downloading flags stay set for the length of a
 * download and are cleared in finally. PrepareDestination only records values, and the two
 * file-name lookups return null.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SELSAVIA.Requestor.Requestor;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater;

namespace App.Configuration;

public class UpdateFileDownloader : IUpdateDownloader
{
    readonly IRequestAuthenticator _authenticator;
    readonly HttpClient _httpClient = new();
    private bool _isDownloading = false;
    private bool _disposedValue = false;
    private bool _isBusy;
    private bool _isCancelled;
    private string _destinationPath;
    private string _fileName;

    public UpdateFileDownloader(IRequestAuthenticator authenticator = null)
    {
        _authenticator = authenticator;
    }

    public bool IsDownloading => _isDownloading;

    public bool GetIsBusy() => _isBusy;

    private void SetIsBusy(bool value) => _isBusy = value;

    public bool GetIsCancelled() => _isCancelled;

    public void SetIsCancelled(bool value) => _isCancelled = value;

    public string GetDestinationPath() => _destinationPath;

    public void SetDestinationPath(string value) => _destinationPath = value;

    public string GetFileName() => _fileName;

    public void SetFileName(string value) => _fileName = value;

    /// <summary>
    /// Stores destinationFolder and fileName + fileSuffix without touching disk; item is ignored.
    /// For example "update" with ".exe" yields the file name "update.exe".
    /// </summary>
    public void PrepareDestination(AppCastItem item, string fileName, string destinationFolder, string fileSuffix)
    {
        SetDestinationPath(destinationFolder);
        // The file name is built from the given file name plus the suffix.
        SetFileName(fileName + fileSuffix);
    }

    public async Task DownloadFile(Uri uri, string destinationFilePath)
    {
        // A null uri returns at once without raising any event or changing the flags.
        if (uri == null) return;

        _isDownloading = true;
        SetIsBusy(true);
        DownloadStarted?.Invoke(this, uri.ToString(), destinationFilePath);
        
        try
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            if (_authenticator != null && _authenticator.CanAuthenticate())
                _authenticator.Authenticate(request);
            
            // ResponseHeadersRead completes once headers arrive, so the body is streamed to the
            // file instead of being buffered whole in memory.
            var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            
            await using (var inputStream = await response.Content.ReadAsStreamAsync())
            {
                // FileMode.Create overwrites any existing file at the destination path.
                await using (var outputStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write))
                {
                    await inputStream.CopyToAsync(outputStream);
                }
            }
            
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, destinationFilePath));
        }
        catch (Exception ex)
        {
            // Failures, including a non-success status, are reported here and not rethrown, so
            // callers awaiting DownloadFile see it finish normally.
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, destinationFilePath));
        }
        finally
        {
            _isDownloading = false;
            SetIsBusy(false);
        }
    }

    public void CancelDownload()
    {
    }

    public Task<string> RetrieveDestinationFileNameAsync(AppCastItem item)
    {
        return Task.FromResult<string>(null);
    }

    public async Task<string> GetFileNameFromUriAsync(Uri uri)
    {
        return await Task.FromResult<string>(null);
    }

    // ── events ──
    public event DownloadFromPathToPathEvent DownloadStarted;
    public event DownloadProgressEvent DownloadProgressChanged;
    public event AsyncCompletedEventHandler DownloadFileCompleted;

    // ── IDisposable ──
    public void Dispose()
    {
        // Repeated calls are ignored, so the shared HttpClient is disposed only once.
        if (_disposedValue) return;
        _httpClient.Dispose();
        _disposedValue = true;
    }
}
