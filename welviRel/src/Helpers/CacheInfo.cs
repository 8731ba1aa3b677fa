/*
 * Plain holder grouping a byte array, a string and a string dictionary.
 */
using System.Collections.Generic;

namespace welviRel.Helpers
{
    public class CacheInfo
    {
        public byte[] byte_data;
        public string string_data;
        public Dictionary<string, string> dict;
    }
}
