using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW.PCim
{
    /// <summary>
    /// One property of a device: its name, value and type name.
    /// </summary>
    public class PropertyItem
    {
        /// <summary>
        /// An empty property.
        /// </summary>
        public PropertyItem()
        {
        }

        /// <summary>
        /// A property with its name, value and type name.
        /// </summary>
        public PropertyItem(string name, object value, string type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// The property's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property's value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The type name of the value.
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// A device's properties, one per name.
    /// </summary>
    public class PropertyItemList : List<PropertyItem>
    {
        /// <summary>
        /// An empty list.
        /// </summary>
        public PropertyItemList()
        {
        }

        /// <summary>
        /// A list of the given properties.
        /// </summary>
        public PropertyItemList(IEnumerable<PropertyItem> items) : base(items)
        {
        }

        /// <summary>
        /// The value of the named property, null when there is none.
        /// </summary>
        public object GetValueByName(string name)
        {
            PropertyItem item = Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return item == null ? null : item.Value;
        }

        /// <summary>
        /// Replaces the property of the same name, or adds it.
        /// </summary>
        public void UpdateOrAdd(PropertyItem item)
        {
            int index = FindIndex(p => string.Equals(p.Name, item.Name, StringComparison.OrdinalIgnoreCase));
            if (index == -1)
            {
                Add(item);
            }
            else
            {
                this[index] = item;
            }
        }
    }
}
