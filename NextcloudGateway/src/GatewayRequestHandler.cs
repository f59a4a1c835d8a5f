/*
 * Dispatches each gateway request. A request not addressed to the local listening port is refused
 * first. The method and path then map to a route: open routes are served directly, and account
 * routes are served only after Basic authentication against application passwords and a check that
 * the path and any Destination header stay within that account. The login flow spans three open
 * routes: start creates a flow and returns its addresses, the page starts a background approval,
 * and the poll collects the issued password. Address must be set before requests arrive, since the
 * host check and every generated address depend on it.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Text;

namespace SELSAVIA.NextcloudGateway
{
    /// <summary>
    /// Routes one request: the unauthenticated login flow, then every other route under the
    /// authenticating guard that insists the request acts on behalf of the account its application
    /// password names. The tables say which routes exist; each route names its own handler.
    /// </summary>
    internal sealed class GatewayRequestHandler
    {
        private const string BasicScheme = "Basic";
        /// <summary>
        /// Sent in WWW-Authenticate with each 401 so clients retry with Basic credentials.
        /// </summary>
        private const string Challenge = "Basic realm=\"Nuage\"";
        private const string HtmlPage = "text/html; charset=utf-8";
        private const string LocalHostName = "localhost";

        private readonly GatewayOptions _options;
        private readonly IClientApproval _approval;
        private readonly AppPasswords _appPasswords;
        private readonly LoginFlows _loginFlows;
        private readonly ILogger _logger;
        /// <summary>
        /// Routes served without credentials; a route found here never reaches the account guard.
        /// </summary>
        private readonly Dictionary<GatewayRoute, Func<HttpContext, Task>> _openRoutes;
        /// <summary>
        /// Handlers here receive the account resolved from the application password. HandleAsync
        /// sends every route missing from the open table to this table.
        /// </summary>
        private readonly Dictionary<GatewayRoute, Func<HttpContext, GatewayAccount, Task>> _accountRoutes;


        public GatewayRequestHandler(
            GatewayOptions options,
            IClientApproval approval,
            NuageFiles files,
            LocalUploads uploads,
            AppPasswords appPasswords,
            LoginFlows loginFlows,
            ILogger logger)
        {
            _options = options;
            _approval = approval;
            _appPasswords = appPasswords;
            _loginFlows = loginFlows;
            _logger = logger;
            _openRoutes = new()
            {
                [GatewayRoute.Root] = ServeRootAsync,
                [GatewayRoute.Status] = WriteStatusAsync,
                [GatewayRoute.LoginFlowStart] = StartLoginFlowAsync,
                [GatewayRoute.LoginFlowPage] = ShowLoginFlowPageAsync,
                [GatewayRoute.LoginFlowPoll] = PollLoginFlowAsync
            };
            _accountRoutes = new()
            {
                [GatewayRoute.FileList] = files.ListAsync,
                [GatewayRoute.FileRead] = files.ReadAsync,
                [GatewayRoute.FileWrite] = files.WriteAsync,
                [GatewayRoute.Upload] = uploads.HandleAsync,
                [GatewayRoute.Relay] = files.RelayAsync
            };
        }


        /// <summary>
        /// The address the gateway is reachable at. A request addressed elsewhere is refused.
        /// </summary>
        public Uri? Address { get; set; }


        public async Task HandleAsync(HttpContext context)
        {
            HttpRequest request = context.Request;
            // The host check runs before routing, so even status and login routes answer 400 to a
            // request naming another host or port.
            if (!IsAddressedToGateway(request))
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            GatewayRoute route = NextcloudProtocol.RouteOf(request.Method, request.Path.Value ?? "");
            if (_openRoutes.TryGetValue(route, out var serveOpenRoute))
            {
                await serveOpenRoute(context);
                return;
            }
            await ServeAccountAsync(context, _accountRoutes[route]);
        }


        private static Task ServeRootAsync(HttpContext context)
        {
            // Completes without writing, so the response carries the default status and no body.
            return Task.CompletedTask;
        }


        private Task WriteStatusAsync(HttpContext context)
        {
            // Apart from ProductName, which comes from the options, every value in the status,
            // including both version strings, is fixed here.
            NextcloudStatus status = new(true, false, false, "30.0.0.0", "30.0.0", string.Empty,
                _options.ProductName, false);
            return context.Response.WriteAsJsonAsync(status);
        }


        private async Task StartLoginFlowAsync(HttpContext context)
        {
            LoginFlow? flow = _loginFlows.Start(context.Request.Headers.UserAgent.ToString());
            // A null flow means Start refused a new one; the client gets 429.
            if (flow is null)
            {
                _logger.LogWarning("Nextcloud client login flow refused: {Count} already in progress",
                    16);
                context.Response.StatusCode = StatusCodes.Status429TooManyRequests;
                return;
            }

            // The page address embeds the login token, which ShowLoginFlowPageAsync later cuts
            // back out of the path. The poll token goes to the client, which posts it to the poll
            // address.
            LoginFlowStarted started = new(
                new LoginFlowPoll(flow.PollToken, AddressOf("/index.php/login/v2/poll")),
                AddressOf("/index.php/login/v2/flow/" + flow.LoginToken));
            await context.Response.WriteAsJsonAsync(started);
        }


        private async Task ShowLoginFlowPageAsync(HttpContext context)
        {
            // The token is everything after the fixed page prefix, e.g.
            // /index.php/login/v2/flow/abc yields abc.
            string loginToken = context.Request.Path.Value!["/index.php/login/v2/flow/".Length..];
            LoginFlow? flow = _loginFlows.FindByLoginToken(loginToken);
            if (flow is null)
            {
                await WritePageAsync(context, LoginFlowPageState.Expired, _approval.ExpiredFlowText);
                return;
            }

            // Approval starts only when MarkAsked returns true, so reloading the page does not
            // start it again. It runs unawaited, and the page answers at once while the human
            // decides.
            if (flow.MarkAsked())
                _ = ApproveAsync(flow);
            await WritePageAsync(context, LoginFlowPageState.Awaiting, _approval.AwaitingApprovalText);
        }


        /// <summary>
        /// Asks the human behind the approval facility, bounded by the flow's deadline.
        /// </summary>
        private async Task ApproveAsync(LoginFlow flow)
        {
            try
            {
                using CancellationTokenSource lifetime = new(flow.ExpiresAt - DateTimeOffset.UtcNow);
                GatewayAccount? account = await _approval.ApproveAsync(flow.ClientName, lifetime.Token);
                if (account is null)
                {
                    _logger.LogInformation("Nextcloud client access refused: {ClientName}", flow.ClientName);
                    return;
                }

                // The password is issued and stored as a grant before Grant hands it to the flow
                // for the polling client to collect.
                _loginFlows.Grant(flow, new LoginFlowResult(account.LoginName,
                    _appPasswords.Issue(account, flow.ClientName)));
                _logger.LogInformation("Nextcloud client access granted: {ClientName}", flow.ClientName);
            }
            catch (Exception ex)
            {
                // Approval runs detached from any request, so its failures are logged here instead
                // of surfacing through an unobserved task.
                _logger.LogError(ex, "Approval of a Nextcloud client failed: {ClientName}", flow.ClientName);
            }
        }


        private async Task PollLoginFlowAsync(HttpContext context)
        {
            // A request without a form body is looked up with an empty token.
            string token = context.Request.HasFormContentType
                ? (await context.Request.ReadFormAsync())["token"].ToString()
                : string.Empty;
            LoginFlowResult? result = _loginFlows.Collect(token);
            if (result is null)
            {
                // Nextcloud clients treat 404 as not yet granted and keep polling.
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            // AddressOf("") gives the gateway's base address without a trailing slash, returned as
            // the server the client should use.
            LoginFlowGranted granted = new(AddressOf(""), result.LoginName, result.AppPassword);
            await context.Response.WriteAsJsonAsync(granted);
        }


        private async Task ServeAccountAsync(HttpContext context, Func<HttpContext, GatewayAccount, Task> serve)
        {
            // Authentication comes first because the account check needs the login name from the
            // matched grant.
            GatewayAccount? account = Authenticate(context.Request);
            if (account is null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                context.Response.Headers.WWWAuthenticate = Challenge;
                return;
            }

            if (!IsOfAccount(context.Request, account))
            {
                _logger.LogWarning("Nextcloud client request outside its account refused: {Method} {Path}",
                    context.Request.Method, context.Request.Path);
                context.Response.StatusCode = StatusCodes.Status403Forbidden;
                return;
            }

            try
            {
                await serve(context, account);
            }
            catch (Exception ex) when (ex is not OperationCanceledException && !context.Response.HasStarted)
            {
                // A response already under way cannot be changed.
                _logger.LogWarning(ex, "Nextcloud client request failed: {Method} {Path}",
                    context.Request.Method, context.Request.Path);
                // Clear discards the status and headers the handler had set before the unavailable
                // response replaces them.
                context.Response.Clear();
                RelayTools.WriteUnavailable(context.Response);
            }
        }


        private GatewayAccount? Authenticate(HttpRequest request)
        {
            // An unparsable header, a scheme other than Basic (compared case-insensitively) or a
            // missing parameter yields null, which the caller answers with 401.
            if (!AuthenticationHeaderValue.TryParse(request.Headers.Authorization.ToString(), out var header)
                || !string.Equals(header.Scheme, BasicScheme, StringComparison.OrdinalIgnoreCase)
                || header.Parameter is null)
            {
                return null;
            }

            string pair;
            try
            {
                // Invalid Base64 counts as no credentials rather than an error.
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter));
            }
            catch (FormatException)
            {
                return null;
            }

            // Splitting at the first colon lets passwords contain colons, e.g. alice:a:b gives
            // login alice and password a:b.
            int separator = pair.IndexOf(':');
            if (separator < 0)
                return null;
            return _appPasswords.Authenticate(pair[..separator], pair[(separator + 1)..]);
        }


        /// <summary>
        /// Whether a request is confined to the account whose application password it carries. Every
        /// file request names its account in its path, and a move names its target in an absolute
        /// address of its own, which is checked as well.
        /// </summary>
        private static bool IsOfAccount(HttpRequest request, GatewayAccount account)
        {
            string destination = request.Headers["Destination"].ToString();
            // ToUriComponent keeps the path escaped as sent, and the path is checked before the
            // Destination header.
            if (!NextcloudProtocol.IsOfAccount(request.Path.ToUriComponent(), account.LoginName))
                return false;
            if (destination.Length == 0)
                return true;
            // A Destination header that is present but not an absolute URI fails the check.
            return Uri.TryCreate(destination, UriKind.Absolute, out var destinationUri)
                   && NextcloudProtocol.IsOfAccount(destinationUri.AbsolutePath, account.LoginName);
        }


        /// <summary>
        /// Whether a request addresses the gateway where it actually listens: its port, on the
        /// loopback address or localhost. Anything else is refused.
        /// </summary>
        private bool IsAddressedToGateway(HttpRequest request)
        {
            // While Address is null the gateway refuses every request.
            if (Address is null || request.Host.Port != Address.Port)
                return false;
            string host = request.Host.Host;
            return host == System.Net.IPAddress.Loopback.ToString()
                   || string.Equals(host, LocalHostName, StringComparison.OrdinalIgnoreCase);
        }


        private string AddressOf(string path) => Address!.ToString().TrimEnd('/') + path;


        private static async Task WritePageAsync(HttpContext context, LoginFlowPageState state, string text)
        {
            // The content type is set before writing because headers cannot change once the body
            // has started.
            context.Response.ContentType = HtmlPage;
            await context.Response.WriteAsync(LoginFlowPage.Render(state, text));
        }
    }
}
