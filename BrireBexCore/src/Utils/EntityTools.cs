/*
 * Extension check that counts a token as valid when it is non-null and has a non-empty Email,
 * regardless of expiry.
 */
using System.Runtime.CompilerServices;
using BrireBex.Core.Entity;

namespace BrireBex.Core.Utils;

public static class EntityTools
{

    public static bool IsTokenValid(this AccessTokenEntity tokenEntity)
    {
        if (tokenEntity == null || string.IsNullOrEmpty(tokenEntity.Email))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
