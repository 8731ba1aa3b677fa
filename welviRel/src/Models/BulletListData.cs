using System.Collections.Generic;

namespace welviRel.Models
{
    /// <summary>
    /// A titled list of numbered entries with optional notes after them.
    /// </summary>
    public class BulletListData
    {
        public string Title { get; set; }

        public IEnumerable<BulletListEntry> Entries { get; set; }

        public string Notes { get; set; }
    }

    /// <summary>
    /// One entry: either one text, or an array of sub-points.
    /// </summary>
    public class BulletListEntry
    {
        public IEnumerable<string> StringArray { get; set; }

        public string String { get; set; }
    }
}
