/*
 * Prepares an Avalonia save dialog for a single extension. It adds a filter named after the
 * extension, presets the suggested file name to the title and sets the default extension.
 */
using Avalonia.Controls;

namespace BRADENOR.Models
{
    public class FilterDialogManager : IFilterDialogManager
    {
        public void AddFiltersSaveFileDialog(SaveFileDialog dialog, string title, string extension)
        {
            AddFilters(dialog, extension);
            dialog.InitialFileName = title;
            dialog.DefaultExtension = @extension;
        }
        /// <summary>
        /// Filters are appended, so calling this twice on one dialog lists the same extension
        /// twice.
        /// </summary>
        private void AddFilters(FileDialog dialog, string extension)
        {
            dialog.Filters.Add(new FileDialogFilter
            {
                Name = extension,
                Extensions = { extension }
            });
        }
    }
}
