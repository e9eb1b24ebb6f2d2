/*
 * Holds devices in the order they are added, duplicates allowed, and answers the scan's lookups
 * over them. Each find walks the list from the start, compares one ID field with ordinal
 * case-insensitive equality, and returns the first matching index or -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW
{
    /// <summary>
    /// The plain device list.
    /// </summary>
    public class DeviceList : IDeviceList
    {
        private readonly List<IListDevice> devices = new List<IListDevice>();

        /// <inheritdoc/>
        public int Count
        {
            get { return devices.Count; }
        }

        /// <inheritdoc/>
        public IListDevice this[int index]
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException, as List<T> does.
            get { return devices[index]; }
        }

        /// <inheritdoc/>
        public void Add(IListDevice device)
        {
            devices.Add(device);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            devices.Clear();
        }

        /// <inheritdoc/>
        public int FindIndexByDeviceInstanceID(string deviceInstanceID)
        {
            // Stops at the first match like the other finds; a null argument matches only devices
            // whose instance ID is itself null.
            return devices.FindIndex(d => string.Equals(d.DeviceInstanceID, deviceInstanceID, StringComparison.OrdinalIgnoreCase));
        }

        /// <inheritdoc/>
        public int FindFirstIndexByDeviceID(string deviceID)
        {
            return devices.FindIndex(d => string.Equals(d.DeviceID, deviceID, StringComparison.OrdinalIgnoreCase));
        }

        /// <inheritdoc/>
        public int FindFirstIndexByFullDeviceID(string pnpDeviceID)
        {
            return devices.FindIndex(d => string.Equals(d.PNPDeviceID, pnpDeviceID, StringComparison.OrdinalIgnoreCase));
        }

        /// <inheritdoc/>
        public IEnumerator<IListDevice> GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
