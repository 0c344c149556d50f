/*
 * Caches SPId values in a dictionary keyed by URN string, supporting lookup, single removal and
 * clearing.
 */
using System.Collections.Generic;

namespace DalveRo
{
    /// <summary>
    /// Maintains a cache of downloaded items.
    /// </summary>
    internal sealed class SPItemCache
    {
        private IDictionary<string, SPId> fCache = new Dictionary<string, SPId>();
        public void add(string urn, SPId item)
        {
            // The first item stored for a URN is kept, and later adds are ignored rather than
            // replacing it.
            if (!fCache.ContainsKey(urn))
            {
                fCache.Add(urn, item);
            }
        }

        public SPId item(string urn)
        {
            SPId cachedSPId;
            // On a miss, cachedSPId is left at the default for SPId, and that is returned.
            fCache.TryGetValue(urn, out cachedSPId);
            return cachedSPId;
        }

        public void remove(string urn)
        {
            fCache.Remove(urn);
        }        

        public void clear()
        {
            fCache.Clear();
        }
    }
}
