using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrireBex.Core.Entity;

namespace App.Providers;

/// <summary>
/// ICacheService: one caller at a time.
/// </summary>
public class CacheService : ICacheService
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public Task WaitAsync() => _semaphore.WaitAsync();

    public void Release() => _semaphore.Release();
}

/// <summary>
/// INotificationService: a file name not yet taken in a folder listing.
/// </summary>
public class UniqueNameService : INotificationService
{
    public string GenerateUniqueName(IEnumerable<DriveFileEntity> files, string name)
    {
        var taken = new HashSet<string>((files ?? []).Select(f => f?.Name).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
        string candidate = name;
        for (int i = 1; taken.Contains(candidate); i++)
        {
            candidate = Path.GetFileNameWithoutExtension(name) + " (" + i + ")" + Path.GetExtension(name);
        }
        return candidate;
    }
}

/// <summary>
/// IAppSettings: the text shown for a failed request, its status code and name.
/// </summary>
public class HttpErrorMessageProvider : IAppSettings
{
    public string GetMessage(HttpStatusCode statusCode) => (int)statusCode + " " + statusCode;
}
