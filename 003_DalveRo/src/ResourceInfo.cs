namespace DalveRo
{
    /// <summary>
    /// A document in the cache: its version-specific id, its latest id and the local file that
    /// holds it. All three empty means "not found".
    /// </summary>
    public class ResourceInfo
    {
        public ResourceInfo(string specificId, string latestId, string filePath)
        {
            this.SpecificId = specificId;
            this.LatestId = latestId;
            this.FilePath = filePath;
        }

        public string SpecificId { get; private set; }
        public string LatestId { get; private set; }
        public string FilePath { get; private set; }
    }
}
