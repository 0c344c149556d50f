
/*
 * One result line of a bulk version operation, holding the item id, whether it succeeded and a
 * message. All three are fixed at construction.
 */
namespace DalveRo
{
    public class VersionOperationReportEntry
    {
        public VersionOperationReportEntry(string id, bool success, string message)
        {
            this.Id = id;
            this.Success = success;
            this.Message = message;
        }

        public string Id { get; private set; }
        public bool Success { get; private set; }
        /// <summary>
        /// Display text derived from Success: true gives OK, and false gives Failed.
        /// </summary>
        public string Status { get { return (this.Success ? "OK" : "Failed"); } }
        public string Message { get; private set; }
    }
}
