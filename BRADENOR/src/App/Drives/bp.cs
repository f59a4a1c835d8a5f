using System.Linq;
using App.Configuration;
using App.Localization2;
using App.Providers;
using BRADENOR.Models;
using BRADENOR.Services.Bridge;
using Microsoft.Extensions.Logging;

namespace App.Drives;

/// <summary>
/// Returns a version only when the name left after removing namePattern from the uri equals n.
/// </summary>
public class RegexVersionMatcher : VersionStrategy
{
    private readonly Microsoft.Extensions.Logging.ILogger logger;
    private readonly string namePattern = StringTable.kh();

    private IMessageBus messageBus;
    /// <summary>
    /// Every pattern call is limited to four seconds, so a slow match throws
    /// RegexMatchTimeoutException instead of hanging.
    /// </summary>
    private readonly System.TimeSpan regexTimeout = System.TimeSpan.FromSeconds(4);
    private readonly System.Resources.ResourceManager resourceManager;
    private readonly string versionPattern = StringTable.kH();
    private readonly System.Text.RegularExpressions.RegexOptions regexOptions;
    public RegexVersionMatcher (Microsoft.Extensions.Logging.ILogger<RegexVersionMatcher> loggerArg, IMessageBus messageBusArg)
    {
        logger = loggerArg;
        messageBus = messageBusArg;
        resourceManager = new System.Resources.ResourceManager(StringTable.aZ(), typeof(RegexVersionMatcher).Assembly);
    }

    /// <summary>
    /// mi is a floor: the result is never below it, and it is returned unchanged on no match or
    /// timeout.
    /// </summary>
    public override int ExtractVersion (string n, string uri, int mi)
    {
        try
        {
            var namePart = System.Text.RegularExpressions.Regex.Replace(uri, namePattern, StringTable.aI(), regexOptions, regexTimeout);

            var rex = new System.Text.RegularExpressions.Regex(versionPattern, regexOptions, regexTimeout);

            var match = rex.Match(uri);

            // n must match the stripped name exactly; comparison is ordinal and case-sensitive.
            if (match.Success && namePart != null && namePart.Equals(n))
            {
                // Group 1 must hold digits in int range, or int.Parse throws; only timeouts are
                // caught. Example: mi 3, group "7" gives 7.
                return System.Math.Max(mi, int.Parse(match.Groups[1].Value));
            }
        }
        catch (System.Text.RegularExpressions.RegexMatchTimeoutException ex)
        {
            // A timeout is logged and shown to the user, then falls through to return mi.
            logger.LogError(StringTable.BA() + ex);
            
            messageBus.A(new LocalizedNotice(resourceManager.GetString(StringTable.Ba())));
        }

        return mi;
    }
}

/// <summary>
/// Takes the version from the first match in the uri without checking the name.
/// </summary>
public class RegexVersionScanner : VersionStrategy
{
    private readonly Microsoft.Extensions.Logging.ILogger logger;
    private readonly string versionPattern = StringTable.kI();
    private readonly System.TimeSpan regexTimeout = System.TimeSpan.FromSeconds(4);

    private IMessageBus messageBus;
    private readonly System.Resources.ResourceManager resourceManager;
    private readonly System.Text.RegularExpressions.RegexOptions regexOptions;
    public RegexVersionScanner (Microsoft.Extensions.Logging.ILogger<RegexVersionMatcher> loggerArg, IMessageBus messageBusArg)
    {
        logger = loggerArg;
        messageBus = messageBusArg;
        resourceManager = new System.Resources.ResourceManager(StringTable.aZ(), typeof(RegexVersionScanner).Assembly);
    }

    public override int ExtractVersion (string n, string uri, int mi)
    {
        try
        {
            {
                var match = System.Text.RegularExpressions.Regex.Match(uri, versionPattern, regexOptions, regexTimeout);

                if (match.Success)
                {
                    // Same floor rule: mi 5 with group "2" still returns 5.
                    return System.Math.Max(mi, int.Parse(match.Groups[1].Value));
                }
            }
        }
        catch (System.Text.RegularExpressions.RegexMatchTimeoutException ex)
        {
            logger.LogError(StringTable.BA() + ex);
            
            messageBus.A(new LocalizedNotice(resourceManager.GetString(StringTable.Ba())));
        }

        return mi;
    }
}
