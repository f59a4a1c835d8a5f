using System.Linq;
using System.Security.Cryptography;

namespace SELSAVIA.NextcloudGateway;

// Login flows open in flight. A client obtains an address here and polls it until a person has
// approved the access.
internal sealed class LoginFlows
{
    public const int MaxInProgress = 16;

    private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(20);

    private readonly Dictionary<string, LoginFlow> _byLoginToken = new();
    private readonly Dictionary<string, LoginFlow> _byPollToken = new();
    private readonly object _gate = new();

    public LoginFlow? Start(string clientName)
    {
        // Tokens are made outside the lock, since that work needs no shared state.
        var flow = new LoginFlow(
            NewToken(),
            NewToken(),
            clientName,
            DateTimeOffset.UtcNow + Lifetime);

        lock (_gate)
        {
            // Expired flows are purged before counting, so stale ones never use up the limit.
            RemoveExpired();

            // A client can abandon a flow it started; past this limit new ones are refused instead
            // of accumulating.
            if (_byLoginToken.Count >= MaxInProgress)
            {
                return null;
            }

            // The two maps are always filled and emptied together; Remove keeps them in step.
            _byLoginToken[flow.LoginToken] = flow;
            _byPollToken[flow.PollToken] = flow;
        }

        return flow;
    }

    public LoginFlow? FindByLoginToken(string loginToken)
    {
        lock (_gate)
        {
            RemoveExpired();
            _byLoginToken.TryGetValue(loginToken, out LoginFlow? flow);
            return flow;
        }
    }

    public void Grant(LoginFlow flow, LoginFlowResult result)
    {
        lock (_gate)
        {
            // Granting a flow that has already expired or been collected sets a result that no one
            // can read.
            flow.Result = result;
        }
    }

    // The result is collected once. After that the flow is gone, and polling it again is indistinct
    // from polling an address that never existed.
    public LoginFlowResult? Collect(string pollToken)
    {
        lock (_gate)
        {
            RemoveExpired();

            if (!_byPollToken.TryGetValue(pollToken, out LoginFlow? flow) || flow.Result is null)
            {
                return null;
            }

            // Removed under the same lock as the lookup, so two concurrent polls cannot both
            // collect the result.
            Remove(flow);
            return flow.Result;
        }
    }

    private void RemoveExpired()
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;

        // Copied first, because removing entries while enumerating the dictionary would throw.
        foreach (LoginFlow flow in _byLoginToken.Values.ToArray())
        {
            if (flow.ExpiresAt <= now)
            {
                Remove(flow);
            }
        }
    }

    private void Remove(LoginFlow flow)
    {
        _byLoginToken.Remove(flow.LoginToken);
        _byPollToken.Remove(flow.PollToken);
    }

    /// <summary>
    /// 32 random bytes become 64 upper-case hex characters.
    /// </summary>
    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
}

internal sealed class LoginFlow(
    string pollToken,
    string loginToken,
    string clientName,
    DateTimeOffset expiresAt)
{
    private int _asked;

    public string PollToken { get; } = pollToken;

    public string LoginToken { get; } = loginToken;

    public string ClientName { get; } = clientName;

    public DateTimeOffset ExpiresAt { get; } = expiresAt;

    // Null until a person has granted the flow.
    public LoginFlowResult? Result { get; set; }

    // Confirming is a prompt; this makes sure it is asked only once.
    public bool MarkAsked() => Interlocked.Exchange(ref _asked, 1) == 0;
}

internal sealed record LoginFlowResult(string LoginName, string AppPassword);
