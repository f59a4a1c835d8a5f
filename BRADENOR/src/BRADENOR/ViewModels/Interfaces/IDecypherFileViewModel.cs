/*
 * Declares decrypting a file either from a given path or through a file dialog.
 */
namespace BRADENOR.ViewModels.Interfaces
{
    public interface IDecypherFileViewModel
    {
        void ReadAndDecryptFromPath(string filePath);
        void OpenFileDialog();
    }
}
