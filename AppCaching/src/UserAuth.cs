/*
 * Supplies a user auth that returns a pair of nulls and asks for no authorization code.
 */
using BrireBex.Core.Auth;

namespace App.Caching
{
    internal class UserAuth : IUserAuth
    {
        public async Task<Tuple<string, string>> RequestAuthorizationCode()
        {
            return new Tuple<string, string>(null, null);
        }
    }
}
