using System.Text.Json;
using SELSAVIA.NextcloudGateway;

namespace BRADENOR.Services.NextcloudClient;

/// <summary>
/// Keeps the gateway's grants as <see cref="NextcloudClientRecord"/>s in a JSON file of the folder
/// it is given, so connected clients stay connected across restarts.
/// </summary>
public sealed class NextcloudClientStore : IGatewayGrantStore
{
    private const string FileName = "nextcloud-clients.json";

    private readonly string _file;

    public NextcloudClientStore(string folder)
    {
        Directory.CreateDirectory(folder);
        _file = Path.Combine(folder, FileName);
    }

    public IReadOnlyList<GatewayGrant> Load()
    {
        if (!File.Exists(_file))
            return [];
        List<NextcloudClientRecord> records = JsonSerializer.Deserialize<List<NextcloudClientRecord>>(File.ReadAllText(_file)) ?? [];
        return records.Select(r => new GatewayGrant(r.AccountId, r.LoginName, r.PasswordHash, r.ClientName, r.IssuedAt)).ToList();
    }

    public void Save(IReadOnlyList<GatewayGrant> grants)
    {
        List<NextcloudClientRecord> records = grants.Select(g => new NextcloudClientRecord
        {
            AccountId = g.AccountId,
            LoginName = g.LoginName,
            PasswordHash = g.PasswordHash,
            ClientName = g.ClientName,
            IssuedAt = g.IssuedAt
        }).ToList();
        // Written aside and moved in, so a request reading the grants never sees half a file.
        string written = _file + ".tmp";
        File.WriteAllText(written, JsonSerializer.Serialize(records));
        File.Move(written, _file, overwrite: true);
    }
}
