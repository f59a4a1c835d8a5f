/*
 * Holds a transferred item's metadata in settable properties, plus a string attribute map. Entries
 * in the map are found by a key that combines a namespace and a name through BuildKey.
 * GetAttribute builds its key the same way, so it finds only values stored under BuildKey's
 * format.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    public class TransferRecord
    {
        /// <summary>
        /// Created once and never replaced; Attributes returns this same instance, so callers add
        /// entries to it directly.
        /// </summary>
        private readonly IDictionary<string, string> properties = new Dictionary<string, string>();

        public string Name { get; set; }

        public DateTime? CreatedAt { get; set; }

        public string Owner { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string Comment { get; set; }

        public DateTime? ModifiedAt { get; set; }

        public string Source { get; set; }

        public long? Size { get; set; }

        public IDictionary<string, string> Attributes
        {
            get { return this.properties; }
        }

        public string GetAttribute(string xmlns, string name)
        {
            string ret;
            // A missing key returns null rather than throwing.
            if (this.Attributes.TryGetValue(BuildKey(xmlns, name), out ret))
            {
                return ret;
            }
            else
            {
                return null;
            }
        }

        public static string BuildKey(string xmlns, string name)
        {
			// Joins a resource prefix, xmlns, a resource separator and name in that order; a null
			// xmlns or name is concatenated as an empty string.
			return Properties.Resources.PROPERTY_QUOTE + xmlns + Properties.Resources.CURLY_QUOTE + name;
        }
    }
}
