/*
 * Declares a synchronous source that hands out a SessionKey.
 */
namespace App.Configuration;

public interface ISessionProvider
{
    SessionKey GetSession();
}
