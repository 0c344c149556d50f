/*
 * Holds the three values that GetFileFromCacheOperation.doWork passes to its delegate: the item
 * id, the open-for-edit flag and the get-latest flag.
 */
namespace DalveRo.Operations
{
    public sealed class GetFileFromCacheOperationParams
    {
        public string Id;
        public bool OpenForEdit;
        public bool GetLatest;

        public GetFileFromCacheOperationParams(string id, bool openForEdit
            , bool getLatest)
        {
            this.Id = id;
            this.OpenForEdit = openForEdit;
            this.GetLatest = getLatest;
        }
    }
}
