/*
 * Shows an Avalonia open-file dialog and passes the chosen paths to a caller-supplied callback.
 * PickFilesAsync builds the dialog, the Setup overloads add an optional single-extension filter
 * and title, and the awaited result reaches the delegate only when at least one path came back.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Providers
{
    public class FileDialogService
    {
        public delegate void FilesPickedHandler(string[] files);

        public async Task PickFilesAsync(
            FilesPickedHandler pickFileDelegate,
            Window pWindow,
            string pTitle,
            string pFileType,
            bool pAllowMultiple)
        {
            var dialog = new OpenFileDialog { AllowMultiple = pAllowMultiple };
            Setup(dialog, pTitle, pFileType);

            string[] result = await dialog.ShowAsync(pWindow);
            // A cancelled dialog or an empty selection skips the callback entirely, so the caller
            // hears nothing in that case.
            if (result != null && result.Length > 0)
                pickFileDelegate?.Invoke(result);
        }

        private void Setup(OpenFileDialog pDialog, string pTitle, string pFileType)
        {
            // An empty string adds no filter; a null title or file type would throw here, since
            // Length is read directly.
            if (pFileType.Length > 0)
                Setup(pDialog, pFileType);

            if (pTitle.Length > 0)
                pDialog.Title = pTitle;
        }

        private void Setup(FileDialog pDialog, string pFileType)
        {
            // The filter's display name and its only extension are the same string, e.g. "pdf" for
            // both.
            pDialog.Filters.Add(new FileDialogFilter
            {
                Name = pFileType,
                Extensions = new List<string> { pFileType }
            });
        }
    }
}
