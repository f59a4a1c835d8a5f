using System;
using System.Dynamic;
using System.Threading.Tasks;
using App.Configuration;

namespace App.Drives;

/// <summary>
/// Does nothing and reports success, so the caller can go ahead without a special case.
/// </summary>
public class NullCommand : IMessageSender
{
    public Task SendNotice (string path)
    {
        return Task.CompletedTask;
    }

    public Task<bool> SendBatch(string n, System.Collections.Generic.List<PublicKey> keys, System.String[]? names = null)
    {
        return Task.FromResult(true);
    }
}
