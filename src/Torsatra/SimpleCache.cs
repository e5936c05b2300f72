/*
 * Holds objects under string keys in a dictionary, with no expiry or size limit.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Torsatra
{
    public class SimpleCache
    {
        private readonly IDictionary<string, object> cache = new Dictionary<string, object>();

        public bool Contains([CanBeNull] string key)
        {
            return cache.ContainsKey(key);
        }

        [CanBeNull]
        public object Get([CanBeNull] string key)
        {
            // Returns null for a missing key, so only Contains can tell an absent key from a
            // stored null.
            return cache.TryGetValue(key, out var value) ? value : null;
        }

        public void Put([CanBeNull] string key, [CanBeNull] object value)
        {
            // Indexer assignment overwrites an existing entry instead of throwing on a duplicate
            // key.
            cache[key] = value;
        }

        public void Remove([CanBeNull] string key)
        {
            cache.Remove(key);
        }
    }
}
