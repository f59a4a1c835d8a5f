/*
 * Extends IAccessTokenStorage with listing all tokens in the token file, optionally filtering
 * local ones, and fetching the tokens as encrypted bytes, possibly null.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Storage;
using LanroRen.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BRADENOR.Models;

public interface ITokenStorage : IAccessTokenStorage
{
    Task<List<AccessTokenEntity>> GetAllTokensInTokenFile(bool filterLocal = false);
    Task<byte[]?> GetEncryptedTokens();
}
