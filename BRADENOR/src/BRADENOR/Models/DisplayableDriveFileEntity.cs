/*
 * Extends the drive file entity with selection and protection flags and two computed display
 * values. The name drops its last extension only when the file has an accepted extension. The icon
 * comes from a two-step lookup: the extension to a MIME type in one map, then the MIME type to a
 * bitmap in another, falling back to the "Default" entry.
 */
using App.Configuration;
using Avalonia.Media.Imaging;
using System;
using System.IO;

namespace BRADENOR.Models
{
    public class DisplayableDriveFileEntity : BrireBex.Core.Entity.DriveFileEntity
    {
        public bool IsSelected { get; set; }
        public bool IsProtected { get; set; }

        /// <summary>
        /// Only the last extension is stripped, so "a.pdf.selsavia" shows as "a.pdf".
        /// </summary>
        public string DisplayName
        {
            get
            {
                // A name without an accepted extension is shown exactly as stored.
                if (DriveFileExtensions.HasAcceptedExtension(this))
                {
                    string nameWithoutSelsavia = Path.GetFileNameWithoutExtension(this.Name);
                    return nameWithoutSelsavia;
                }
                return this.Name;
            }
        }

        public Bitmap IconPath
        {
            get
            {
                // GetExtension keeps the leading dot and gives an empty string when there is no
                // extension, so "X.PDF" becomes ".pdf" and "notes" becomes "".
                string ext = Path.GetExtension(name).ToLowerInvariant();
                // Compared without a dot or case folding, unlike ext; for "r.pdf.selsavia" the
                // inner ".pdf" is used.
                string extFinal = extension == "selsavia" ? Path.GetExtension(Path.GetFileNameWithoutExtension(name)).ToLowerInvariant() : ext;

                // An extension missing from the MIME map yields null, which leads straight to the
                // default icon below.
                string mimeType = extFinal switch
                {
                    string e when Constants.mapMimeType.TryGetValue(e, out var m) => m,
                    _ => null
                };

                if (mimeType != null)
                {
                    // A known MIME type without its own icon also falls back to "Default".
                    return Constants.mapIcon.TryGetValue(mimeType, out var icon) ? icon : Constants.mapIcon["Default"];
                }

                return Constants.mapIcon["Default"];
            }
        }
    }
}
