using System;

namespace DalveRo
{
    /// <summary>
    /// Splits a resource id into the document id and its DITA fragment: "a.dita#topic/para" gives
    /// id "a.dita" and DITAId "#topic/para". DITAId keeps the '#', so id + DITAId is the input
    /// again; it is empty when there is no fragment.
    /// </summary>
    internal sealed class ResourceId
    {
        public ResourceId(string resourceId)
        {
            int fragmentStart = (resourceId == null) ? -1 : resourceId.IndexOf('#');
            this.id = (fragmentStart < 0) ? resourceId : resourceId.Substring(0, fragmentStart);
            this.DITAId = (fragmentStart < 0) ? String.Empty : resourceId.Substring(fragmentStart);
        }

        public string id;
        public string DITAId;
    }
}
