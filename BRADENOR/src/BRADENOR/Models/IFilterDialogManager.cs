/*
 * Declares adding a titled extension filter to an Avalonia SaveFileDialog.
 */
using Avalonia.Controls;

namespace BRADENOR.Models;

public interface IFilterDialogManager
{
    void AddFiltersSaveFileDialog(SaveFileDialog dialog, string title, string extension);
}
