/*
 * Gives the path of a folder used for temporary files.
 */
namespace BrireBex.Core.Provider;

public interface IWorkingPathProvider
{
    public string GetTemporaryFolderPath();
}
