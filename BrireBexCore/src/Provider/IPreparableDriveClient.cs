/*
 * Lets a drive be set up from a variable list of setting strings.
 */
namespace BrireBex.Core.Provider;

public interface IPreparableDriveClient
{
    public void PrepareDrive(params string[] settings);
}
