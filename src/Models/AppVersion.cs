using System.Collections.Generic;

namespace IXVEVO.Vision.Models
{
    /// <summary>
    /// Versions of the program's files.
    /// </summary>
    public class AppVersion
    {
        public IList<ItemVersion> Items { get; } = new List<ItemVersion>();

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
        public string ItemName { get; set; }

        public int Version_First { get; set; }

        public int Version_Second { get; set; }

        public int Version_Third { get; set; }
    }
}
