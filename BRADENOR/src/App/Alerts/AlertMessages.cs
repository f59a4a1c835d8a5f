/*
 * Small classes that either carry no members, so their type alone is the signal, or wrap one or
 * two values. Each value is set in the constructor and cannot be changed afterward from outside
 * the class.
 */
using BRADENOR.Models;
using static BRADENOR.Models.Constants;
using BrireBex.Core.Entity;

namespace App.Alerts;

public class ActiveFlag
{
    public ActiveFlag(bool isActive)
    {
        IsActive = isActive;
    }

    public bool IsActive { get; }
}

public class VisibleFlag
{
    public VisibleFlag(bool isVisible)
    {
        IsVisible = isVisible;
    }

    public bool IsVisible { get; }
}

public class ProgressStarted
{
}

public class AccountImportRequested
{
}

public class StartupRequest
{
    public StartupRequest(StartAction action, string argument)
    {
        Argument = argument;
        Action = action;
    }

    /// <summary>
    /// Both properties have private setters, so the action and argument passed in at construction
    /// are the only values they ever hold.
    /// </summary>
    public StartAction Action { get; private set; }

    public string Argument { get; private set; }
}

public class NameHolder
{
    public NameHolder(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

public class CryptoUserHolder
{
    public CryptoUserHolder(EncryptUser user)
    {
        User = user;
    }

    public EncryptUser User { get; }
}

public class UpdateAvailable
{
}

public class UpdateDownloaded
{
}

public class ConnectionHolder
{
    /// <summary>
    /// The connection may be omitted, in which case the holder carries null and readers must allow
    /// for it.
    /// </summary>
    public ConnectionHolder(UserConnection connection = null)
    {
        Connection = connection;
    }

    public UserConnection Connection { get; }
}

public class AccountDataChanged
{
}

public class AccessTokenHolder
{
    public AccessTokenHolder(AccessTokenEntity token)
    {
        Token = token;
    }

    public AccessTokenEntity Token { get; }
}
