/*
 * Message classes: the empty ones signal only through their type, and the rest wrap values passed
 * to the constructor and exposed as read-only properties. ItemHolder does this through a private
 * setter.
 */
using System.Collections.Generic;
using BRADENOR.Models;

namespace Core;

public class GoogleCustomKeysChanged
{
}

public class ProfileEdited
{
}

public class UserConnectionInfo
{
    /// <summary>
    /// Both parameters are optional, so new UserConnectionInfo() means disabled with no connection.
    /// </summary>
    public UserConnectionInfo(bool isEnabled = false, UserConnection connection = null)
    {
        IsEnabled = isEnabled;
        Connection = connection;
    }

    public bool IsEnabled { get; }

    public UserConnection Connection { get; }
}

public class AccountExportRequested
{
}

public class MarkerFour
{
}

public class GroupsChanged
{
}

public class ImportedProfileSaved
{
}

public class KemMigrationRequested
{
}

public class BusyStarted
{
}

public class BusyEnded
{
}

public class FlagWrapper
{
    public FlagWrapper(bool flag)
    {
        Flag = flag;
    }

    public bool Flag { get; }
}

public class TextHolder
{
    public TextHolder(string value)
    {
        Value = value;
    }

    public string Value { get; }
}

public class ContactPermissionHolder
{
    public ContactPermissionHolder(ContactFilePermission permission)
    {
        Permission = permission;
    }

    public ContactFilePermission Permission { get; }
}

public class NextcloudClientConnectRequested
{
}

public class ItemHolder
{
    public ItemHolder(SyncMode item)
    {
        Item = item;
    }

    public SyncMode Item { get; private set; }
}

public class AccountUnlocked
{
}

public class LabeledFlag
{
    /// <summary>
    /// The three values are stored as given with no checks, so Name or Description may be null.
    /// </summary>
    public LabeledFlag(string name, string description, bool isRequired)
    {
        Name = name;
        Description = description;
        IsRequired = isRequired;
    }

    public string Name { get; }

    public string Description { get; }

    public bool IsRequired { get; }
}

public class MarkerTwelve
{
}

public class EncryptedUserHolder
{
    public EncryptedUserHolder(EncryptUser user)
    {
        User = user;
    }

    public EncryptUser User { get; }
}

public class SaveAccountOnLormetoRequested
{
}

/// <summary>
/// This class and the other two internal ones can be used only inside their own assembly, unlike
/// the public classes here.
/// </summary>
internal class MarkerFourteen
{
}

internal class ContactListHolder
{
    public ContactListHolder(IList<Contact> contacts)
    {
        // The list reference is stored as passed, so changes made to that list elsewhere also show
        // through Contacts.
        Contacts = contacts;
    }

    public IList<Contact> Contacts { get; }
}

internal class MarkerFifteen
{
}

public class ToggleHolder
{
    public ToggleHolder(bool enabled)
    {
        Enabled = enabled;
    }

    public bool Enabled { get; }
}
