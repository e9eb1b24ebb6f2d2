/*
 * Holds one process-wide instance of shared director state: references to the detector, solution,
 * database and web-hosting objects, two device lists and two string lists. Callers reach it only
 * through GetInstance, and every property has a setter, so components share whatever the last
 * writer stored. The lookup methods search DeviceCollection while ignoring case: one returns every
 * index whose DeviceID matches, another the first index whose DeviceInstanceID matches.
 * AllowedInList checks an ID against DevicesToContainInList.
 */
using IXVEVO.Vision.Dirctr.DNA.DBHndl;
using IXVEVO.Vision.Dirctr.DNA.RestSvr;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Detect;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.MgrSol;
using IXVEVO.Vision.Utils.Logging;
using System.Collections.Generic;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public class DirectorData
    {
        /// <summary>
        /// The static initializer creates the instance before first use, and nothing in the class
        /// reassigns it, so GetInstance never returns null and needs no locking.
        /// </summary>
        private static DirectorData moduleData = new DirectorData();
        private ILogger LogOut;
        /// <summary>
        /// Both lists start empty rather than null, so lookups work before anything is assigned.
        /// The setters can replace them, even with null, which the find methods meet by returning
        /// null or -1.
        /// </summary>
        private IDeviceList deviceScanList = new DeviceList();
        private IDeviceList deviceCollection = new DeviceList();

        private DirectorData()
        { LogOut = new LoggerEngine(this.GetType().FullName); }

        /// <summary>
        /// Provides singleton access to data
        /// </summary>
        public static DirectorData GetInstance()
        {
            return moduleData;
        }

        /// <summary>
        /// SatndardDevDetector
        /// </summary>
        internal IDetectionProvider Detector { get; set; }

        /// <summary>
        /// SolutionManager
        /// </summary>
        internal SolutionManager SolutionMgr { get; set; }

        /// <summary>
        /// SolutionHandler
        /// </summary>
        internal SolutionHandler SolutionHdlr { get; set; }

        /// <summary>
        /// DBUpdater
        /// </summary>
        internal DBUpdater DbUpdater { get; set; }

        /// <summary>
        /// DBDataHandler
        /// </summary>
        internal DBDataHandler DBHandler { get; set; }

        /// <summary>
        /// WebHoster
        /// </summary>
        internal WebHoster HostObj { get; set; }

        /// <summary>
        /// DeviceList
        /// </summary>
        internal IDeviceList DeviceScanList
        {
            get
            {
                return deviceScanList;
            }
            set
            {
                deviceScanList = value;
            }
        }

        /// <summary>
        /// DeviceList
        /// </summary>
        internal IDeviceList DeviceCollection
        {
            get
            {
                return deviceCollection;
            }
            set
            {
                deviceCollection = value;
            }
        }

        /// <summary>
        /// Output data
        /// </summary>
        internal IList<string> OutGoingData { get; set; }

        /// <summary>
        /// Device to Contain List
        /// </summary>
        internal IList<string> DevicesToContainInList { get; set; }

        /// <summary>
        /// Check if incoming device is allowed in the list.
        /// </summary>
        internal bool AllowedInList(string inComingDeviceID)
        {
            // The log code is 3000 + 800000 = 803000, using the base value from RtnCDnaDir.
            LogOut.Dbg3(RtnCDnaDir.Code + 800000
                    , "Entered AllowedInList()", 0);

            bool returnValue = false;

            LogOut.Dbg2(RtnCDnaDir.Code + 800000
                , "DevicesToContainInList.Count=" + DevicesToContainInList.Count.ToString(), 0);

            // Both sides are lower-cased, so "usb\vid_1" matches "USB\VID_1". The loop keeps going
            // after a hit, and duplicates in the list only set the same true flag again.
            foreach (string device in DevicesToContainInList)
                if (device.ToLower() == inComingDeviceID.ToLower())
                    returnValue = true;

            return returnValue;
        }

        /// <summary>
        /// Find device index in DeviceCollection
        /// </summary>
        internal int FindIndexInDeviceCollectionByDevice(IDeviceItem device)
        {
            // Delegates to the instance-ID lookup, so the result is the first matching index or
            // -1.
            return FindIndexInDeviceCollection(device.DeviceInstanceID);
        }

        /// <summary>
        /// FindIndicesInDeviceCollection
        /// </summary>
        internal int[] FindIndicesInDeviceCollection(string deviceID)
        {
            // Returns null, not an empty array, when the collection is null or nothing matches, so
            // callers must check for null before reading Length.
            int indx = 0;
            int[] indices = null;
            int[] indices2 = null;
            int numFound = 0;

            if (deviceCollection != null)
            {
                while (indx < deviceCollection.Count)
                {
                    if (deviceCollection[indx].DeviceID.ToLower() == deviceID.ToLower())
                    {
                        numFound++;
                        // Each match allocates an array one longer and copies the earlier indices
                        // across, putting the new index last. With matches at 1 and 4 the result
                        // goes from [1] to [1, 4], keeping ascending order.
                        indices2 = new int[numFound];

                        for (int i = 0; i < numFound; i++)
                        {
                            if (numFound - i > 1)
                                indices2[i] = indices[i];
                            else
                                indices2[i] = indx;
                        }

                        indices = indices2;
                        indx++;
                    }
                    else
                    {
                        indx++;
                    }
                }
            }

            return indices;
        }

        /// <summary>
        /// the actual call to perform a DeviceCollection look up
        /// </summary>
        internal int FindIndexInDeviceCollection(string deviceInstanceID)
        {
            int indx = -1;
            bool found = false;

            if (deviceCollection != null)
            {
                // An empty deviceInstanceID matches the first item, so it yields 0 for a non-empty
                // collection and -1 for an empty one. Otherwise the comparison ignores case and
                // stops at the first hit.
                indx = 0;

                while (!found && indx < deviceCollection.Count)
                {
                    if (deviceInstanceID == string.Empty
                        || deviceCollection[indx].DeviceInstanceID.ToLower() == deviceInstanceID.ToLower())
                    {
                        found = true;
                    }
                    else
                    {
                        indx++;
                    }
                }

                if (!found)
                {
                    // -1 means not found; it is also the result when the collection is null.
                    indx = -1;
                }
            }

            return indx;
        }
    }
}
