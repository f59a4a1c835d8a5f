using System;
using Avalonia;
using Avalonia.Styling;
using App.Drives;
using App.Localization2;
using App.Providers;

namespace App.Configuration;

/// <summary>
/// Implementations return a version that is at least minVersion.
/// </summary>
public abstract class VersionStrategy
{
    public abstract int ExtractVersion(string name, string uri, int minVersion);
}

/// <summary>
/// Holds exactly two strategies keyed by bool: false checks the name, true scans the uri alone.
/// </summary>
public class VersionStrategyFactory
{
    private readonly System.Collections.Generic.Dictionary<bool, VersionStrategy> strategies = new System.Collections.Generic.Dictionary<bool, VersionStrategy>();
    
    public VersionStrategyFactory (Microsoft.Extensions.Logging.ILogger<RegexVersionMatcher> logger, IMessageBus messageBus)
    {
        var key1 = false;
        var any1 = new RegexVersionMatcher(logger, messageBus);
        strategies.Add(key1, any1);

        var key2 = true;
        var any2 = new RegexVersionScanner(logger, messageBus);
        strategies.Add(key2, any2);
    }

    /// <summary>
    /// Any other key throws, though both bool values are registered.
    /// </summary>
    public VersionStrategy GetStrategy(bool key)
    {
        if(strategies.ContainsKey(key))
        {
            return strategies[key];
        }
        else
        {
            throw new ArgumentException(StringTable.BN() + key);
        }
    }
}
