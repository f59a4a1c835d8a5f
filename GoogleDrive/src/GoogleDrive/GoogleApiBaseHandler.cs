namespace GoogleDrive;

/// <summary>
/// Handler of the Google HttpClient. When a base address is set (the program reads it from the
/// GOOGLE_API_BASE setting, e.g. a Google API stand-in on loopback), every request of that client goes
/// to that scheme, host and port instead, keeping its path and query; with none set, requests go out
/// unchanged.
/// </summary>
public class GoogleApiBaseHandler : DelegatingHandler
{
    public const string SettingName = "GOOGLE_API_BASE";

    private readonly Uri? _baseAddress;

    public GoogleApiBaseHandler(string? baseAddress) : base(new HttpClientHandler())
    {
        _baseAddress = string.IsNullOrEmpty(baseAddress) ? null : new Uri(baseAddress);
    }

    private void Redirect(HttpRequestMessage request)
    {
        if (_baseAddress != null && request.RequestUri != null)
        {
            request.RequestUri = new UriBuilder(request.RequestUri)
            {
                Scheme = _baseAddress.Scheme, Host = _baseAddress.Host, Port = _baseAddress.Port
            }.Uri;
        }
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Redirect(request);
        return base.SendAsync(request, cancellationToken);
    }

    // The token requestor reads the userinfo reply with the synchronous Send.
    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Redirect(request);
        return base.Send(request, cancellationToken);
    }
}
