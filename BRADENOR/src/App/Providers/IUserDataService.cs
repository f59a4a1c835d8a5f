/*
 * Declares the user-data contract: listing and connecting drive connections, saving tokens,
 * removing users, getting, loading and saving the profile, fetching the user's contact, and
 * checking login and session state.
 */
using BRADENOR.Models;
using BrireBex.Core.Entity;
using LanroRen.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Providers;

public interface IUserDataService
{ 
    Task<IEnumerable<UserConnection>?> GetUserConnections();
    /// <summary>
    /// The drive kind is the type argument, constrained to IDriveType; the caller supplies the
    /// async string-producing function.
    /// </summary>
    Task<UserConnection?> ConnectDrive<T>(Func<Task<string>> inTask) where T : IDriveType;
    Task SaveToken(AccessTokenEntity api);
    Task RemoveUser(string? userId);
    UserProfile? GetProfile();
    Task<UserProfile?> LoadProfile();
    void SaveProfile(UserProfile profil);
    Task<Contact?> GetUserContact();
    bool IsLoggedIn();
    Task<bool> CheckSession();
}
