using System;
using System.Collections.Generic;

namespace DalveRo
{
    /// <summary>
    /// What a fetch returns for one document: its content (when asked for), its ids and file name,
    /// and the properties the repository holds. Strings start empty, so callers may compare them
    /// with "".
    /// </summary>
    public class FetchInfo
    {
        public byte[] Data;
        public string FileName = String.Empty;
        public string FileExtension = String.Empty;
        public string LatestId = String.Empty;
        public string SpecificId = String.Empty;
        public string ItemId = String.Empty;
        public string VersionId = String.Empty;
        public string CheckoutBy = String.Empty;
        public string ModifiedBy = String.Empty;
        public string CreatedBy = String.Empty;
        public DateTime CheckoutDate;
        public DateTime Modified;
        public DateTime Created;
        public double Size;

        /// <summary>
        /// The repository's other properties of the document, by name.
        /// </summary>
        public Dictionary<string, string> DocumentProperties = new Dictionary<string, string>();
    }
}
