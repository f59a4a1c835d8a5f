/*
 * Contract for an interactive login that yields an authorization code and callback URI.
 */
namespace BrireBex.Core.Auth;

public interface IUserAuth
{
    public Task<Tuple<string, string>> RequestAuthorizationCode();
}
