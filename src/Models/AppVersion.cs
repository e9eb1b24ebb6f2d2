using System.Collections.Generic;

namespace IXVEVO.Vision.Models
{
    /// <summary>
    /// Versions of the program's files.
    /// </summary>
    public class AppVersion
    {
        /// <summary>
        /// The versions, one per file.
        /// </summary>
        public IList<ItemVersion> Items { get; } = new List<ItemVersion>();

        /// <summary>
        /// Adds a file's version.
        /// </summary>
        public void Add(ItemVersion item)
        {
            Items.Add(item);
        }
    }

    /// <summary>
    /// Version of one file.
    /// </summary>
    public class ItemVersion
    {
        /// <summary>
        /// The file's name.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// The major version.
        /// </summary>
        public int Version_First { get; set; }

        /// <summary>
        /// The minor version.
        /// </summary>
        public int Version_Second { get; set; }

        /// <summary>
        /// The build number.
        /// </summary>
        public int Version_Third { get; set; }
    }
}
