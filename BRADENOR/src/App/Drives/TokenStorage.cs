using System.Text.Json;
using App.Providers;
using BRADENOR.Models;
using BrireBex.Core.Entity;
using Drive;

namespace App.Drives;

/// <summary>
/// The drives' tokens, kept as a JSON list in the token file of the profile folder. A token is the
/// one of its provider and account: storing it again replaces the stored one.
/// </summary>
public class TokenStorage : ITokenStorage
{
    public const string TokenFileName = "tokens.json";

    private readonly FilePathProvider _filePathProvider;
    private readonly SemaphoreSlim _fileLock = new(1, 1);

    public TokenStorage(FilePathProvider filePathProvider)
    {
        _filePathProvider = filePathProvider;
    }

    private string GetTokenFilePath() => Path.Combine(_filePathProvider.GetDataFolderPath(), TokenFileName);

    private static bool SameAccount(AccessTokenEntity a, AccessTokenEntity b) => a.Provider == b.Provider && a.AccountId == b.AccountId;

    private List<AccessTokenEntity> Read()
    {
        string path = GetTokenFilePath();
        if (!File.Exists(path))
            return new List<AccessTokenEntity>();
        return JsonSerializer.Deserialize<List<AccessTokenEntity>>(File.ReadAllText(path), ProfilePathProvider.GetJsonOptions()) ?? new List<AccessTokenEntity>();
    }

    private void Write(List<AccessTokenEntity> tokens)
    {
        File.WriteAllText(GetTokenFilePath(), JsonSerializer.Serialize(tokens, ProfilePathProvider.GetJsonOptions()));
    }

    private async Task<T> WithFileAsync<T>(Func<List<AccessTokenEntity>, T> work)
    {
        await _fileLock.WaitAsync();
        try
        {
            return work(Read());
        }
        finally
        {
            _fileLock.Release();
        }
    }

    public Task StoreAccessToken(AccessTokenEntity accessToken) => WithFileAsync(tokens =>
    {
        tokens.RemoveAll(t => SameAccount(t, accessToken));
        tokens.Add(accessToken);
        Write(tokens);
        return true;
    });

    public Task<AccessTokenEntity?> FetchAccessToken(string accountId) =>
        WithFileAsync(tokens => tokens.FirstOrDefault(t => t.AccountId == accountId));

    public Task<AccessTokenEntity?> FetchAccessTokenByProvider(string provider) =>
        WithFileAsync(tokens => tokens.FirstOrDefault(t => t.Provider == provider));

    public Task<bool> DeleteAccessToken(AccessTokenEntity token) => WithFileAsync(tokens =>
    {
        bool removed = tokens.RemoveAll(t => SameAccount(t, token)) > 0;
        if (removed)
            Write(tokens);
        return removed;
    });

    public Task<List<AccessTokenEntity?>> FetchAllAccessTokens() =>
        WithFileAsync(tokens => tokens.Cast<AccessTokenEntity?>().ToList());

    /// <summary>
    /// With filterLocal, only the tokens of the local-folder drive.
    /// </summary>
    public Task<List<AccessTokenEntity>> GetAllTokensInTokenFile(bool filterLocal = false) =>
        WithFileAsync(tokens => filterLocal ? tokens.Where(t => t.Provider == ILocalDriveType.DesktopName).ToList() : tokens);

    /// <summary>The token file as it is on disk; null when there is none.</summary>
    public Task<byte[]?> GetEncryptedTokens() => WithFileAsync(_ =>
    {
        string path = GetTokenFilePath();
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    });
}
