/*
 * Adapts the permission entity for path-based shares: Path and Owner are kept in private backing
 * properties, and FileName is derived from Path.
 */
using BrireBex.Core.Entity;
using BrireBex.Core.Utils;
using Resources;

namespace App.Caching
{
    public class FilePermissionDetails : FilePermissionEntity
    {
        public string Path { get => UntruncatedIdField; set => UntruncatedIdField = value; }

        public string FileName
        {
            get
            {
                // A null Path gives a null FileName instead of failing in Split.
                if(Path == null) 
                    return null;

                // Takes the text after the last separator. A Path without the separator returns
                // whole.
                return Path.Split(StringTable.GetStringAlt01()).Last();
            }
        }

        private string UntruncatedIdField { get; set; }

        public string Owner { get => this.TruncatedIdField; set => this.TruncatedIdField = value; }

        private string TruncatedIdField { get; set; }
    }
}
