/*
 * Assigns dock port names (PortID) and connection IDs (ConnectionPort) to the entries of a device
 * list. It does this by comparing colon-separated USB paths, parent ID chains and hub device IDs
 * with the port table (PortList) held on the dock entry at primaryIndex. A device's dock hub is
 * found through its parent IDs and cached in ParentHubIndex. A connection ID is built from that
 * hub's stored ID plus the last USB path segments and looked up in PortList to get a port name.
 * Later passes move, deduplicate or clear PortIDs and add or remove placeholder entries. The
 * methods change list items and PortList records in place.
 */
using System;
using IXVEVO.Vision.HW;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using Formatting = IXVEVO.Vision.HW.SetupDI.Formatting;

namespace IXVEVO.Vision.Dirctr.DNA
{
    /// <summary>
    /// Holds no state besides the logger. Every method receives the device list and list indexes,
    /// writes results into the items' PortID, ParentHubIndex or ConnectionPort fields, and mostly
    /// returns the same list it was given. The Remove methods are the exception: they return a new
    /// list.
    /// </summary>
    public static class PortHandler
    {
        private static ILogger LogOut = new LoggerEngine("IXVEVO.Vision.Dirctr.DNA.PortHandler");

        /// <summary>
        /// Connection-type prefixes. GetConnectionType returns one of them with "_" appended; for
        /// example, a "Monitor" entry yields "VIDEO_".
        /// </summary>
        public const string CONNECT_NONE = "None";
        public const string CONNECT_BATTERY = "BAT";
        public const string CONNECT_BLUETOOTH = "BLTH";
        public const string CONNECT_CAMERA = "CAM";
        public const string CONNECT_ROOT = "ROOT";
        public const string CONNECT_PCI = "PCI";
        public const string CONNECT_USB = "USB";
        public const string CONNECT_SAS = "SAS";
        public const string CONNECT_SATA = "SATA";
        public const string CONNECT_NVME = "NVME";
        public const string CONNECT_VIDEO = "VIDEO";
        public const string CONNECT_VGA = "VGA";
        public const string CONNECT_MOTHER_BOARD = "MBD";
        public const string CONNECT_NIC = "NIC";
        public const string CONNECT_USB_CONTROLLER = "UCNTRL";
        /// <summary>
        /// MakePortIDControllerPrefix tests this as a plain substring of both the device's and the
        /// controller's USB paths.
        /// </summary>
        public const string ALT_MODE_CONTROLLER_ID = "1310720";

        /// <summary>
        /// SetAnyPortID exists because DSAS can be connected directly to the motherboard, or connected to a storage controller.
        /// After the initial subdevices are found, this function will search the identified subdevices to see if
        /// </summary>
        /// <param name="deviceIndex"></param>
        /// <param name="primaryIndex"></param>
        /// <param name="inComingList"></param>
        /// <returns></returns>
        internal static IDeviceList SetAnyPortID(int deviceIndex, int primaryIndex, IDeviceList  inComingList)
        {
            // Finds the entry at the device's parent USB path that is also one of its ancestors,
            // and gives the device a PortID only when that entry exists in the list. If that
            // controller has a USBController ancestor, the ID comes from BuildPortIDFromAddress.
            // Otherwise it is type prefix + "S_" + short hub ID + suffix. For example, a
            // "MassStorageSata" device at "1:4:2:3" under a controller whose ID holds "PID_5678"
            // gets "USB_S_5678:2:3". When no controller entry is found, the existing PortID is
            // left as it is and only logged.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SetAnyPortID()");
            string sID = string.Empty;

            string prefix = PortHandler.GetConnectionType(inComingList[deviceIndex].Type);
            // For a device that is not a hub, two segments are dropped: "1:4:2:3" gives "1:4". For
            // a hub, one segment is dropped, giving "1:4:2".
            string searchUSBPath = PortHandler.GetHubUSBPathFromDeviceUSBPath(deviceIndex, inComingList);

            // Returns the matching entry's PNPDeviceID, not its DeviceID. That is why the next
            // lookup searches by full device ID.
            string controllerDeviceID = PortHandler.GetDeviceIDAtUSBPath(deviceIndex, searchUSBPath, inComingList);
            int storageControllerIndex = inComingList.FindFirstIndexByFullDeviceID(controllerDeviceID);

            if (storageControllerIndex != -1)
            {
                // Walks the controller's own parent chain, not the device's. A non-empty result
                // only selects which ID format is used below.
                string usbController = FindDeviceUSBController(storageControllerIndex, inComingList);

                sID = prefix;
                if (usbController != string.Empty)
                {
                    // BuildPortIDFromAddress returns the device's raw UsbPath when that path has
                    // four or fewer segments or does not lie under the controller's path. In that
                    // case the PortID becomes a bare USB path.
                    sID = BuildPortIDFromAddress(deviceIndex, storageControllerIndex, inComingList);
                }
                else
                {
                    sID += "S_" + StripOutHubIDForPort(controllerDeviceID) + PortHandler.GetPortIDSuffix(deviceIndex, inComingList);
                }

                inComingList[deviceIndex].PortID = sID;
            }

            LogOut.Normal((500000 + RtnCDnaDir.Code + 12), string.Format("Device:{0} found at PortID:{1}, with Type:{2}", inComingList[deviceIndex].Name, inComingList[deviceIndex].PortID, inComingList[deviceIndex].Type));

            return inComingList;
        }

        /// <summary>
        /// SetDockPortID is designed to connect a device with a port already on the exiting device list
        /// </summary>
        /// <param name="deviceIndex">index to the DeviceList of the device whose port ID is sought</param>
        /// <param name="primaryIndex">index of the DeviceList of the Dock</param>
        /// <param name="inComingList">the DeviceList of all devices connected to this unit</param>
        /// <param name="connectedToDock">output value telling whether the device is connected to the Dock with primaryIndex</param>
        /// <returns>Modified devices list with Dock assigned PortID for the device.</returns>
        internal static IDeviceList SetDockPortID(int deviceIndex, int primaryIndex, IDeviceList inComingList, ref bool connectedToDock)
        {
            // Expects ParentHubIndex to already hold a number, as SetParentHubIndex or
            // GetIndexOfPrimaryHubDeviceIsConnectedTo store it. Convert.ToInt32 throws a
            // FormatException on an empty string. connectedToDock is only ever set to true here,
            // so the caller's starting value stands when the device is not under a dock hub.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SetDockPortID()");
            int hubIndex = System.Convert.ToInt32(inComingList[deviceIndex].ParentHubIndex);
            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("DockIndex: {0}, PrimaryHubIndex/ParentHub: {1}", primaryIndex, hubIndex));

            if ((primaryIndex != -1) && (hubIndex != -1))
            {
                connectedToDock = true;
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("PNPDevice {0} connected to primaryHub {1}", inComingList[deviceIndex].PNPDeviceID, inComingList[hubIndex].PNPDeviceID));

                // An entry already marked with DNAConstants.USB_PARTIAL_DEVICE keeps that marker
                // instead of being given a port.
                if (inComingList[deviceIndex].PortID != DNAConstants.USB_PARTIAL_DEVICE)
                {
                    // PortIDDeviceIsConnectedTo may already have written PortID and the dock's
                    // port record. Assigning its return value here also means that a device whose
                    // connection ID matches no port ends with an empty PortID.
                    inComingList[deviceIndex].PortID = PortIDDeviceIsConnectedTo(deviceIndex, hubIndex, primaryIndex, inComingList);
                }
            }

            if (inComingList[deviceIndex].PortID != string.Empty)
            {
                LogOut.Normal((500000 + RtnCDnaDir.Code + 12), string.Format("Device:{0} found at PortID:{1}, of Type:{2}", inComingList[deviceIndex].Name, inComingList[deviceIndex].PortID, inComingList[deviceIndex].Type));
            }

            return inComingList;
        }

        /// <summary>
        /// This creates a ConnectionPort ID for every device for every entry in the list that has a type in a single pass
        /// </summary>
        /// <param name="primaryIndex"></param>
        /// <param name="inComingList"></param>
        /// <returns></returns>
        internal static IDeviceList SetAllDeviceConnectionIDs(int primaryIndex, IDeviceList inComingList)
        {
            // A single pass over the list. Each device first gets its dock hub cached, and then
            // gets a connection ID built from that hub. Devices outside the dock end up with an
            // empty ConnectionPort. PortIDFoundInDock treats an empty ConnectionPort as no match.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SetAllDeviceConnectionIDs()");
            int deviceIndex = 0;
            string candidateId = string.Empty;

            while (deviceIndex < inComingList.Count)
            {
                // This must run before the next line, because an empty ParentHubIndex would make
                // Convert.ToInt32 throw. After this call the field holds either a list index or
                // "-1".
                inComingList = SetParentHubIndex(deviceIndex, primaryIndex, inComingList);
                int hubIndex = System.Convert.ToInt32(inComingList[deviceIndex].ParentHubIndex);
                // For example, hub part "0abc" and USB path "1:4:2:3" give "0abc:2:3". The result
                // is empty when hubIndex is -1.
                candidateId = PortHandler.MakeConnectionID(deviceIndex, hubIndex, primaryIndex, inComingList);
                inComingList[deviceIndex].ConnectionPort = candidateId;
                LogOut.Dbg1((800000 + RtnCDnaDir.Code), string.Format("ConnectionID:{0} set on device:{1}", candidateId, inComingList[deviceIndex].DeviceID));

                deviceIndex++;
            }

            return inComingList;
        }

        /// <summary>
        /// This finds devices in the DeviceList that are connected to a specific hub
        /// </summary>
        /// <param name="hubIndex"></param>
        /// <param name="primaryIndex"></param>
        /// <param name="inComingList"></param>
        /// <returns></returns>
        internal static IDeviceList SetPortIDsConnectedToHub(int hubIndex, int primaryIndex, IDeviceList inComingList)
        {
            // hubIndex and primaryIndex must both be valid list indexes. Port names come from the
            // dock's PortList. A device is given a port only if it hangs directly off this hub and
            // no entry in the list already holds that port name.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SetPortIDsConnectedToHub()");

            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Checking for devices connected to hub:{0}", inComingList[hubIndex].DeviceID));

            int deviceIndex = 0;
            System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds = inComingList[primaryIndex].PortList;
            string portID = string.Empty;

            //Loop through the Device List looking for devices with a connectionPort ID that is connected to this port
            while (deviceIndex < inComingList.Count)
            {
                inComingList = SetParentHubIndex(deviceIndex, primaryIndex, inComingList);

                //Now that the device's parent hub has been found, look to see if the device is connected to this hub
                if (hubIndex.ToString() == inComingList[deviceIndex].ParentHubIndex)
                {
                    LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Device:{0} connected to hub:{1}", inComingList[deviceIndex].DeviceID, inComingList[hubIndex].DeviceID));
                   
                    //The device is actually connected to the hub, so find which port the device is actually in
                    portID = PortIDFoundInDock(inComingList[deviceIndex].ConnectionPort, portIds);

                    //Is there a VGA port being used for the ethernet port?
                    if (portID == "Ethernet" && 
                        inComingList[deviceIndex].Type != CONNECT_NIC)
                    {
                        // The Ethernet port is accepted only for NIC entries. Any other device
                        // type whose connection ID maps to it is treated as not connected to a
                        // dock port.
                        portID = string.Empty;
                    }

                    //Did it find a port on the dock that is using this connection port for this device.
                    if (portID != string.Empty)
                    {
                        // PortAssigned scans the whole list, including this device. The first
                        // device to claim a port keeps it, and any later device mapping to the
                        // same port stays unassigned on this pass.
                        if (!PortAssigned(portID, inComingList))
                        {
                            inComingList[deviceIndex].PortID = portID;
                            LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Assigning PortID:{0} for Device:{1} at ConnectionID:{2}, with Type:{3}", inComingList[deviceIndex].PortID, inComingList[deviceIndex].PNPDeviceID, inComingList[deviceIndex].ConnectionPort, inComingList[deviceIndex].Type));
                        }
                    }
                    else
                    {
                        LogOut.Dbg1((800000 + RtnCDnaDir.Code), string.Format("device:{0}, of Type:{1} not connected to a port on the dock.", inComingList[deviceIndex].DeviceID, inComingList[deviceIndex].Type));
                        LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("DeviceInstanceID:{0} has USB Path:{1}", inComingList[deviceIndex].DeviceInstanceID, inComingList[deviceIndex].UsbPath));
                    }
                }

                deviceIndex++;
            }

            return inComingList;
        }

        /// <summary>
        /// This function takes an array of Hub index values, and finds which ones are at the top of the dock's primary hub
        /// </summary>
        /// <param name="primaryHubList"></param>
        /// <param name="inComingList"></param>
        /// <returns>An array of integer index values in ascending order</returns>
        internal static int[] SortTheHubIndexListInAscendingOrder(int[] primaryHubList, IDeviceList inComingList)
        {
            // Orders the hub indexes so that hubs deeper in a chain come before their parents.
            // With A at "1:4" and its child B at "1:4:2", the first walk from A reaches B and adds
            // B. The next walk from A stops at A because B is already recorded, so A is added and
            // the input index advances, giving [B, A]. The outer loop also stops once the output
            // has as many entries as the input.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SortTheHubIndexListInAccendingOrder()");
            int[] returnIntArray = new int[] { };
            int candidateHubIndex = -1;
            int lastHubIndex = -1;
            bool found = false;

            int index = 0;
            while ((index < primaryHubList.Length) && (returnIntArray.Length < primaryHubList.Length))
            {
                candidateHubIndex = primaryHubList[index];
                found = false;

                // Walks down one child level at a time. It stops at a hub with no child in the
                // list or at a hub whose child is already in the output; lastHubIndex is the hub
                // where the walk stopped.
                while ((candidateHubIndex != -1) && !found)
                {
                    lastHubIndex = candidateHubIndex;
                    // Only the first child found in array order is followed, so a second sibling
                    // is reached only when its own entry in primaryHubList is processed.
                    candidateHubIndex = GetChildHubIndexInDock(lastHubIndex, primaryHubList, inComingList);

                    for (int i = 0; i < returnIntArray.Length; i++)
                    {
                        if (candidateHubIndex == returnIntArray[i])
                        {
                            found = true;
                        }
                    }
                }

                // A hub is added only once, even if several walks stop at it.
                found = false;
                for (int i = 0; i < returnIntArray.Length; i++)
                {
                    if (lastHubIndex == returnIntArray[i])
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    returnIntArray = AddValueToIntArray(returnIntArray, lastHubIndex);
                }

                // The index advances only when the walk ended at the entry itself. Otherwise the
                // same entry is walked again, and that walk now stops one level higher.
                if (lastHubIndex == primaryHubList[index])
                {
                    index++;
                }
            }

            return returnIntArray;
        }

        internal static IDeviceList SetParentHubIndex(int deviceIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Computes the dock hub only when ParentHubIndex is still empty, so the result is
            // cached. "-1" records that the device is under no dock hub, and later calls do not
            // search again for such a device.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SetParentHubIndex()");

            if (inComingList[deviceIndex].ParentHubIndex == string.Empty)
            {
                // The callee also writes ParentHubIndex itself. The assignments below store the
                // same value.
                int hubIndex = GetIndexOfPrimaryHubDeviceIsConnectedTo(deviceIndex, primaryIndex, inComingList);

                if (hubIndex != -1)
                {
                    inComingList[deviceIndex].ParentHubIndex = hubIndex.ToString();
                    LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Device:{0} is connected to Hub:{1}", inComingList[deviceIndex].PNPDeviceID, inComingList[hubIndex].DeviceID));
                }
                else //The device is not connected to any hub in the dock.
                {
                    inComingList[deviceIndex].ParentHubIndex = "-1";
                }
            }

            return inComingList;
        }

        internal static int GetChildHubIndexInDock(int indexOfHubToSearch, int[] primaryHubIndexes, IDeviceList inComingList)
        {
            // Returns the first hub in primaryHubIndexes whose path is exactly one segment longer
            // than the searched hub's path and starts with all of its segments. For example, for
            // "1:4" the path "1:4:2" qualifies but "1:4:2:1" and "1:5:2" do not. Returns -1 when
            // none qualifies.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetChildHubIndexInDock()");
            int returnIndex = -1;
            int index = 0;
            bool subHub = true;
            bool found = false;

            string[] addressToSearch = inComingList[indexOfHubToSearch].UsbPath.Split(':');

            while (!found && (index < primaryHubIndexes.Length))
            {
                string[] candidate = inComingList[primaryHubIndexes[index]].UsbPath.Split(':');

                if (candidate.Length - 1 == addressToSearch.Length)
                {
                    subHub = true;
                    for (int i = 0; i < addressToSearch.Length; i++)
                    {
                        // Every segment is compared even after a mismatch; subHub only decides
                        // whether the candidate is accepted.
                        if (candidate[i] != addressToSearch[i])
                        {
                            subHub = false;
                        }
                    }

                    if (subHub == true)
                    {
                        found = true;
                        returnIndex = primaryHubIndexes[index];
                    }
                }

                index++;
            }

            return returnIndex;
        }

        internal static IDeviceList FinalizePortList(IDeviceList outGoing, IDeviceList inComingList, int primaryIndex)
        {
            // Gives each user-facing device in outGoing one more chance to take a dock port
            // through SwapPortIDs. Entries of other types, such as hubs and controllers, are not
            // touched.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered FinalizePortList()");
            //Double Check to see if the non port-connected device.
            for (int deviceIndex = 0; deviceIndex < outGoing.Count; deviceIndex++)
            {
                if (IsUserPhysicalDeviceType(outGoing[deviceIndex].Type))
                {
                    SwapPortIDs(deviceIndex, ref outGoing, ref inComingList, primaryIndex);
                }
            }

            LogOut.Dbg2((800000 + RtnCDnaDir.Code), "Finializing Port ID setup completed.");

            return outGoing;
        }

        private static bool IsUserPhysicalDeviceType(string deviceType)
        {
            // Exact, case-sensitive match against eleven type strings. Types such as
            // "HIDPointingDevice", "USBHub" or "Dock" return false.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered IsUserPhysicalDeviceType()");
            bool found = false;
            switch (deviceType)
            {
                case "Audio":
                case "Camera":
                case "DisplayAdapter":
                case "HIDKeyboard":
                case "HIDMouse":
                case "HIDPhone":
                case "MassStorageNVMe":
                case "MassStorageSata":
                case "MassStorageSCSI":
                case "Monitor":
                case PortHandler.CONNECT_NIC:
                    found = true;
                    break;
            }

            return found;
        }

        internal static void SwapPortIDs(int deviceSettingIndex, ref IDeviceList settingList, ref IDeviceList completeList, int primaryIndex)
        {
            // Handles a device in settingList that sits under a dock hub but has no PortID. The
            // device takes the port its ConnectionPort maps to, in both lists. It takes that port
            // from whichever entry held it before, removes any placeholder that stood for that
            // port, and then clears every other copy of the port name.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SwapPortIDs()");

            int deviceCompleteIndex = -1;
            System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds = completeList[primaryIndex].PortList;
            // The same device is located in completeList by instance ID, because the two lists can
            // hold it at different positions.
            deviceCompleteIndex = completeList.FindIndexByDeviceInstanceID(settingList[deviceSettingIndex].DeviceInstanceID);

            // An empty or "-1" ParentHubIndex means the device is not under a dock hub. A device
            // that already has a PortID is left alone.
            if ((settingList[deviceSettingIndex].ParentHubIndex != "-1") && (settingList[deviceSettingIndex].ParentHubIndex != string.Empty) && (settingList[deviceSettingIndex].PortID == string.Empty))
            {
                settingList[deviceSettingIndex].PortID = PortIDFoundInDock(settingList[deviceSettingIndex].ConnectionPort, portIds);
                // Both lists are updated, even when the lookup found nothing and the value is
                // empty.
                completeList[deviceCompleteIndex].PortID = settingList[deviceSettingIndex].PortID;

                if (settingList[deviceSettingIndex].PortID != string.Empty)
                {
                    // This returns the first holder in completeList. That can be the device
                    // itself, since its entry was set on the line above; the instance-ID test
                    // below then leaves it alone.
                    int swapIndex = FindIndexOfDeviceWithPortID(settingList[deviceSettingIndex].PortID, completeList);

                    //If PortID is already used, delete the port ID from the previous device and pass it to this one. The process is a little less likely to assign a Hub before the devices connected to it are properly labeled.
                    if (swapIndex != -1)
                    {
                        //Since we place the deviceInstanceID in the PortID first, remove any empty port with a deviceInstance of the PortID first. 
                        if (settingList[deviceSettingIndex].DeviceInstanceID != completeList[swapIndex].DeviceInstanceID)
                        {
                            completeList[swapIndex].PortID = string.Empty;

                            // An "Empty" placeholder holds its port name as its instance ID, so a
                            // placeholder that held this port is removed from the list.
                            if (completeList[swapIndex].DeviceInstanceID == settingList[deviceSettingIndex].PortID)
                            {
                                completeList = RemoveAnEmptyPortFromList(completeList, settingList[deviceSettingIndex].PortID);
                                // Removal builds a new list with shifted positions, so the
                                // device's index has to be found again before duplicates are
                                // cleared.
                                deviceCompleteIndex = completeList.FindIndexByDeviceInstanceID(settingList[deviceSettingIndex].DeviceInstanceID);
                            }
                        }
                    }

                    // Both lists keep the port name only on the device's own entry; any other
                    // entry still carrying it is cleared.
                    completeList = ClearOutDuplicatePortIDs(deviceCompleteIndex, completeList);
                    settingList = ClearOutDuplicatePortIDs(deviceSettingIndex, settingList);
                }
            }
        }

        internal static IDeviceList ClearOutDuplicatePortIDs(int deviceIndex, IDeviceList inComingList)
        {
            // Keeps the PortID on deviceIndex and clears it on every other entry with an equal
            // value. If the kept entry's PortID is empty, every other entry with an empty PortID
            // also matches and is reported again.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered ClearOutDuplicatePortIDs()");

            for (int index = 0; index < inComingList.Count; index++)
            {
                if ((inComingList[index].PortID == inComingList[deviceIndex].PortID) && (index != deviceIndex))
                {
                    inComingList[index].PortID = string.Empty;
                    // Each cleared entry is reported through SendResultOut with a new LogItem.
                    inComingList[index].SendResultOut(new LogItem());
                }
            }

            return inComingList;
        }

        /// <summary>
        /// This function takes the incoming list and attempts to identify a port an unidentified device belongs at
        /// </summary>
        /// <param name="deviceIndex">the index to the devicelist of the device whose port candidate id is being sought</param>
        /// <param name="primaryIndex">the index to the devicelist of the dock</param>
        /// <param name="inComingList">the devicelist of all the physical devices connected to the system</param>
        /// <returns>the adjusted device list of physical devices connected to the system</returns>
        internal static IDeviceList CleanUpPortID(int deviceIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Runs only when a dock is present and the device still has no port. It then tries to
            // take the port from a sub-device of the same product on the same hub branch.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered CleanUpPortID()");

            if ((primaryIndex != -1) && (inComingList[deviceIndex].PortID == string.Empty))
            {
                // This call also overwrites the device's ParentHubIndex with the hub it finds, or
                // with "-1".
                int hubIndex = GetIndexOfPrimaryHubDeviceIsConnectedTo(deviceIndex, primaryIndex, inComingList);

                if (hubIndex != -1)
                {
                    inComingList = AdjustPortIDByFindingEntryPoint(deviceIndex, hubIndex, primaryIndex, inComingList);
                }
            }

            return inComingList;
        }

        internal static int FindIndexOfDeviceWithPortID(string portID, IDeviceList inComingList)
        {
            // Returns the first index whose PortID equals portID exactly, or -1. An empty portID
            // matches the first entry that has no port.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered FindIndexOfDeviceWithPortID()");
            int index = 0;
            int returnIndex = -1;
            bool found = false;

            while (!found && (index < inComingList.Count))
            {
                if (inComingList[index].PortID == portID)
                {
                    found = true;
                    returnIndex = index;
                }

                index++;
            }

            return returnIndex;
        }

        internal static IDeviceList RemoveAllEmptyPortsFromList(IDeviceList inComingList)
        {
            // Builds a new list of every entry whose Name is not DNAConstants.EMPTY_DEVICE. The
            // entries that are left out have their DeviceInstanceID blanked before they are
            // reported.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered RemoveEmptyPortsFromList()");
            IDeviceList returnList = new DeviceList();

            for (int index = 0; index < inComingList.Count; index++)
            {
                if (inComingList[index].Name != DNAConstants.EMPTY_DEVICE)
                {
                    returnList.Add(inComingList[index]);
                }
                else
                {
                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Removing Empty port {0} from device list.", inComingList[index].DeviceInstanceID));
                    inComingList[index].DeviceInstanceID = "";
                    inComingList[index].SendResultOut(new LogItem());
                }
            }

            return returnList;
        }

        internal static IDeviceList RemoveAnEmptyPortFromList(IDeviceList inComingList, string portID)
        {
            // Leaves out every entry whose DeviceInstanceID equals portID, whatever its Name. This
            // matches the placeholders made by AddEmptyPortsToList, which store the port name as
            // their instance ID.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered RemoveAnEmptyPortFromList()");
            IDeviceList returnList = new DeviceList();

            for (int index = 0; index < inComingList.Count; index++)
            {
                if (inComingList[index].DeviceInstanceID != portID)
                {
                    returnList.Add(inComingList[index]);
                }
                else
                {
                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Removing Empty port {0} from device list.", inComingList[index].DeviceInstanceID));
                    inComingList[index].DeviceInstanceID = "";
                    inComingList[index].SendResultOut(new LogItem());
                }
            }

            return returnList;
        }

        /// <summary>
        /// Adds every dock port that no device could be matched to as an empty port to the device list.
        /// </summary>
        internal static IDeviceList AddEmptyPortsToList(int primaryIndex, IDeviceList inComingList, System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIdList)
        {
            // For each named dock port, it tries each of the port's hub connection IDs in turn to
            // place an unassigned device. A port that takes no device gets a placeholder entry
            // appended to the list. hubIndex here counts through a port's HubIDs, not through the
            // device list.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered AddEmptyPortsToList()");
            bool added = false;
            int hubIndex = 0;

            for (int portId = 0; portId < portIdList.Count; portId++)
            {
                added = false;
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Check portIdList[{0}]", portId));

                // Unnamed ports are skipped, and so is the "Hubs" record, compared
                // case-insensitively; that record holds the dock's hub IDs, which
                // GetStoredPIDNumbers reads.
                if ((portIdList[portId].Name != string.Empty) && (portIdList[portId].Name.ToLower() != "hubs"))
                {
                    //The PortHubIds var is a set of device IDs that correlate to a port. So, we test to see if the device list contains one of these hubs
                        //and if so, does the port on the device list have the same port name as the one found on the dock.
                        //If it does, we got a matching address, but is the port empty?
                        //And is it the same device ID?
                        //if so, add the device to that port... Done and done....

                    hubIndex = 0;
                    // Stops at the first HubIDs entry that places a device, so each port receives
                    // at most one device here.
                    while ((hubIndex < portIdList[portId].HubIDs.Count) && !added)
                    {
                        inComingList = SearchAndAddAnItemToPortIfPortIsEmptyAndConnectionIDMatches(ref added, primaryIndex, inComingList, portIdList[portId].HubIDs[hubIndex], portIdList[portId].Name);
                        hubIndex++;
                    }

                    if (!added)
                    {
                        LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("portIdList[{0}] containing {1} added to device list.", portId, portIdList[portId]));
                        // The placeholder uses the port name as both DeviceInstanceID and PortID.
                        // SwapPortIDs and RemoveAnEmptyPortFromList find it by that value, and
                        // RemoveAllEmptyPortsFromList finds it by its Name.
                        IDeviceItem emptyPort = new DeviceItem();
                        emptyPort.DeviceID = string.Empty;
                        emptyPort.DeviceInstanceID = portIdList[portId].Name;
                        emptyPort.PortID = portIdList[portId].Name;
                        emptyPort.Name = DNAConstants.EMPTY_DEVICE;
                        emptyPort.Type = "All Type";
                        emptyPort.Status = "OK";
                        // The rescan solution from DBHandler is stored on the placeholder as a
                        // JSON string property.
                        emptyPort.SetProperty("Solutions", JsonConvert.SerializeObject(DBHandler.FindAndReturnTheRescanSolution()), "string");
                        inComingList.Add(emptyPort);
                    }
                }
            }

            return inComingList;
        }

        /// <summary>
        /// This function tries to match an otherwise unmatched device in the DeviceList to an unused port on a dock
        /// </summary>
        /// <param name="added">output Boolean indicating whether a port is found or not</param>
        /// <param name="primaryIndex">index to the primary hub on the dock (DeviceList[primaryIndex] == docking hub)</param>
        /// <param name="inComingList">the DeviceList of devices that are currently service managed</param>
        /// <param name="PortConnectionId">options created as an array by scanning the Vendor/Product attributes of various hubs inside the dock, and identifying which Vendor
        /// and Product Ids may belong to a given port.</param>
        /// <param name="portIDHolder">the string name of the dock port</param>
        /// <returns></returns>
        internal static IDeviceList SearchAndAddAnItemToPortIfPortIsEmptyAndConnectionIDMatches(ref bool added, int primaryIndex, IDeviceList inComingList, string PortConnectionId, string portIDHolder)
        {
            // Assigns portIDHolder to at most one device whose ConnectionPort shares the hub ID
            // and second segment with PortConnectionId and that has no PortID yet. added becomes
            // true only when a device is placed; it is never reset to false here.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered SearchAndAddAnItemToPortIfPortIsEmptyAndConnectionIDMatches()");

            // For example, "0abc:2:3" splits into three segments. An ID with fewer than three
            // segments places nothing.
            string[] primaryConnectionPortSegments = PortConnectionId.Split(':');

            //At least three segments are required.
            if (primaryConnectionPortSegments.Length > 2)
            {
                int hubIndex = GetIndexOfPrimaryHubFromDBPID(primaryConnectionPortSegments[0], primaryIndex, inComingList);
                int deviceIndex = 0;
                string[] connectionPortSegments;
                int foundIndex = -1;

                // The scan does not stop at the first match. The first match is taken whatever its
                // type; any later match replaces it only if it is a user physical type. With
                // matches in the order USBHub, Monitor, HIDMouse, the HIDMouse gets the port. On
                // the Ethernet port, only NIC entries are ever taken.
                while (deviceIndex < inComingList.Count)
                {
                    connectionPortSegments = inComingList[deviceIndex].ConnectionPort.Split(':');

                    if (connectionPortSegments.Length > 2)
                    {
                        // Only the first two segments are compared: the hub ID case-insensitively
                        // and the second segment exactly. The port suffix is not compared. A
                        // device that already holds a port is not moved.
                        if ((connectionPortSegments[0].ToLower() == primaryConnectionPortSegments[0].ToLower()) && (connectionPortSegments[1] == primaryConnectionPortSegments[1]) && (inComingList[deviceIndex].PortID == string.Empty))
                        {
                            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("checking the primary portID:{0}, against device:{1}, connectionID:{2}", PortConnectionId, inComingList[deviceIndex].DeviceID, inComingList[deviceIndex].ConnectionPort));
                            
                            //First time through, we don't care what the actual device type is, So if no device is found yet, use the first one broadly.
                            //But afterward, until the port is filled with a real device remain diligent by refusing to insert a monitor in place of an HDD storage device for instance.
                            if ((foundIndex == -1) || (IsUserPhysicalDeviceType(inComingList[deviceIndex].Type)))
                            {
                                //If we are working on the ethernet port. 
                                if ((inComingList[deviceIndex].Type == CONNECT_NIC) && (portIDHolder == "Ethernet"))
                                {
                                    foundIndex = deviceIndex;
                                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), "Found device on empty port.");
                                }
                                else if (portIDHolder != "Ethernet")
                                {
                                    foundIndex = deviceIndex;
                                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), "Found device on empty port.");
                                }
                            }
                        }
                    }

                    deviceIndex++;
                }

                if (foundIndex != -1)
                {
                    inComingList[foundIndex].PortID = portIDHolder;
                    added = true;
                }
            }

            return inComingList;
        }

        internal static string PortIDDeviceIsConnectedTo(int deviceIndex, int hubIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Returns the dock port name for a device that hangs directly off hubIndex. As a side
            // effect, it records the device on that port and sets the device's PortID. The result
            // is empty when hubIndex is -1, when the device is deeper than the hub, or when the
            // connection ID maps to no port.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered PortIDDeviceIsConnectedTo()");
            string returnString = string.Empty;
            System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds = inComingList[primaryIndex].PortList;

            if (hubIndex != -1)
            {
                string prefix = string.Empty;
                string hubUsbPath = PortHandler.GetHubUSBPathFromDeviceUSBPath(deviceIndex, inComingList);
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("USB address of hub connected to:{0}",hubUsbPath));

                // The device's parent path must equal the hub's path. For example, under a hub at
                // "1:4", a non-hub device at "1:4:2:3" qualifies, while one at "1:4:2:1:3" leaves
                // prefix empty.
                if (hubUsbPath == inComingList[hubIndex].UsbPath)
                {
                    prefix = PortHandler.MakeConnectionID(deviceIndex, hubIndex, primaryIndex, inComingList);
                }

                // An empty prefix makes PortIDFoundInDock return an empty string without
                // searching.
                returnString = PortIDFoundInDock(prefix, portIds);

                if(returnString != string.Empty)
                {
                    LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("USB address: {0} of device {1} found in port:{2}", inComingList[deviceIndex].UsbPath, inComingList[deviceIndex].PNPDeviceID, returnString));
                }

                //Was a VGA port found using an Ethernet controller?
                if(returnString == "Ethernet" && 
                    inComingList[deviceIndex].Type != CONNECT_NIC)
                {
                    returnString = string.Empty;
                }

                if(returnString != string.Empty)
                {
                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("PortID device is connected to {0}", returnString));

                    int portIndex = inComingList[primaryIndex].FindIndexOfPortByName(returnString);

                    if (portIndex != -1)
                    {
                        // The port record is overwritten whenever it is empty or names a different
                        // device, so the last device mapped to the port replaces an earlier one.
                        if ((inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID == string.Empty) || 
                            (inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID != inComingList[deviceIndex].PNPDeviceID))
                        {
                              if (inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID != string.Empty)
                              {
                                  LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Removing device {0} from port in dock.", inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID));
                              }

                            inComingList[deviceIndex].PortID = returnString;
                            inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID = inComingList[deviceIndex].PNPDeviceID;
                            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Setting port for device and setting device:{0}, of Type:{1} at port in dock.", inComingList[deviceIndex].PNPDeviceID, inComingList[deviceIndex].Type));
                        }
                        else
                        {
                            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Device:{0}, of Type{1} is already connected to this port, so not adding it.", inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID, inComingList[deviceIndex].Type));
                        }
                    }
                }
                else
                {
                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("No PortID found for Connection ID:{0}", prefix));
                }
            }

            // The port name is returned even when the device was already recorded on the port, so
            // the caller still assigns it.
            return returnString;
        }

        internal static string MakeConnectionID(int deviceIndex, int hubIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Concatenates the hub part from GetPortHub with the path suffix from GetPortIDSuffix.
            // For example, hub part "0abc" with USB path "1:4:2:3" gives "0abc:2:3". A hub index
            // of -1 gives an empty ID.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered PortIDDeviceIsConnectedTo()");
            string returnString = string.Empty;

            if (hubIndex != -1)
            {
                returnString += GetPortHub(hubIndex, primaryIndex, inComingList);
                returnString += GetPortIDSuffix(deviceIndex, inComingList);
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Connection ID:{0} created for device:{1}\\{2}", returnString, inComingList[deviceIndex].DeviceID, inComingList[deviceIndex].DeviceInstanceID));
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Device's ParentList:{0}", Formatting.FlattenStringArray(inComingList[deviceIndex].ParentIDList)));
            }
            else
            {
                LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("No parent hub detected for device:{0}", inComingList[deviceIndex].DeviceID));
            }

            return returnString;
        }

        internal static string StripOutHubIDForPort(string hubID)
        {
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered StripOutHubIDForPort()");
            // The default is the last four characters, or the whole ID when it is shorter, such as
            // the empty ID that MakePortHub passes when no hub is at the path. The pid_, dev_,
            // brace and root_hub30 rules below override it, tried in that order.
            string port = hubID.Substring(Math.Max(0, hubID.Length - 4));

            if (hubID.ToLower().Contains("pid_"))
            {
                // For example, an ID containing "PID_5678" yields "5678". At least four characters
                // must follow the marker, or Substring throws ArgumentOutOfRangeException; the
                // same holds for the "dev_" and backslash cases.
                port = hubID.Substring(hubID.ToLower().IndexOf("pid_") + 4, 4);
            }
            else if (hubID.ToLower().Contains("dev_"))
            {
                port = hubID.Substring(hubID.ToLower().IndexOf("dev_") + 4, 4);
            }
            else if (hubID.ToLower().Contains("\\") && hubID.ToLower().Contains("{"))
            {
                // The four characters start at the backslash itself, so this result begins with
                // "\".
                port = hubID.Substring(hubID.ToLower().IndexOf("\\"), 4);
            }
            else if (hubID.ToLower().Contains("root_hub30"))
            {
                string portCandidate = Formatting.CollectOnlyDeviceID(hubID);
                // Takes the last five characters of what Formatting.CollectOnlyDeviceID returns,
                // so that value needs at least five characters.
                port = portCandidate.Substring(portCandidate.Length - 5);
            }

            return port;
        }

        internal static bool IsThereAThunderBoltController(IDeviceList inComing)
        {
            // Exact, case-sensitive match on the Type "Thunderbolt".
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered IsThereAThunderBoltController()");
            int index = 0;
            bool found = false;

            while (!found && (index < inComing.Count))
            {
                if (inComing[index].Type == "Thunderbolt")
                {
                    found = true;
                }

                index++;
            }

            return found;
        }

        internal static string BuildPortIDFromAddress(int deviceIndex, int hubIndex, IDeviceList inComingList)
        {
            // Builds a PortID of the form type prefix + "S_" + short hub ID + suffix. For example,
            // a controller of Type "USBController" and a device at "1:4:2:3:1" under the
            // controller's path give "PCI_S_5678:3:1" when the hub ID holds "PID_5678". Otherwise
            // the device's raw UsbPath is returned.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered BuildPortIDFromAddress()");
            string prefix = inComingList[deviceIndex].UsbPath;

            string[] portAddress = prefix.Split(':');

            // The path needs at least five segments. Appending ":" to both paths makes the prefix
            // test compare whole segments, so "1:2" does not count as lying under "1:21".
            if ((portAddress.Length > 4) && ((prefix + ":").StartsWith(inComingList[hubIndex].UsbPath + ":")))
            {
                prefix = PortHandler.GetConnectionType(inComingList[hubIndex].Type);
                prefix += PortHandler.MakePortHub(deviceIndex, inComingList);
                prefix += PortHandler.GetPortIDSuffix(deviceIndex, inComingList);
                LogOut.Dbg2(((800000 + RtnCDnaDir.Code) + 16), string.Format("Setting end portID of {0} to: {1}", inComingList[deviceIndex].Name, prefix));
            }

            return prefix;
        }

        internal static string GetPortIDSuffix(int deviceIndex, IDeviceList inComingList)
        {
            // Picks the suffix rule in this order: mouse type, then a name containing "Hub", then
            // all others. For the path "1:4:2:3", a HIDMouse gets ":2:2", a hub gets ":3:3", and
            // any other device gets ":2:3".
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetPortIDSuffix()");
            string suffix = string.Empty;

            if (inComingList[deviceIndex].Type == "HIDMouse")
            {
                suffix = GetPortIDSuffixBasedOnSecondToLastAddressValue(deviceIndex, inComingList);
            }
            else if (inComingList[deviceIndex].Name.Contains("Hub"))
            {
                suffix = GetPortIDSuffixBasedOnLastAddressValue(deviceIndex, inComingList);
            }
            else
            {
                suffix = GetPortIDSuffixBasedOnLastTwoAddressValues(deviceIndex, inComingList);
            }

            return suffix;
        }

        internal static string GetPortIDSuffixBasedOnLastTwoAddressValues(int deviceIndex, IDeviceList inComingList)
        {
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetPortIDSuffixBasedOnLastTwoAddressValues()");
            string suffix = string.Empty;
            string[] address = inComingList[deviceIndex].UsbPath.Split(':');

            // Paths with fewer than three segments give an empty suffix; the same holds in the two
            // sibling methods.
            if (address.Length > 2)
            {
                suffix = ":" + address[address.Length - 2] + ":" + address[address.Length - 1];
            }

            return suffix;
        }

        internal static string GetPortIDSuffixBasedOnSecondToLastAddressValue(int deviceIndex, IDeviceList inComingList)
        {
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetPortIDSuffixBasedOnSecondToLastAddressValue()");
            string suffix = string.Empty;
            string[] address = inComingList[deviceIndex].UsbPath.Split(':');

            if (address.Length > 2)
            {
                // The second-to-last segment is used for both parts of the suffix.
                suffix = ":" + address[address.Length - 2] + ":" + address[address.Length - 2];
            }

            return suffix;
        }

        internal static string GetPortIDSuffixBasedOnLastAddressValue(int deviceIndex, IDeviceList inComingList)
        {
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetPortIDSuffixBasedOnLastAddressValue()");
            string suffix = string.Empty;
            string[] address = inComingList[deviceIndex].UsbPath.Split(':');

            if (address.Length > 2)
            {
                // The last segment is used for both parts of the suffix.
                suffix = ":" + address[address.Length - 1] + ":" + address[address.Length - 1];
            }

            return suffix;
        }

        internal static string GetConnectionType(string deviceType)
        {
            // Always ends with "_". Any type not listed, including an empty or null string, yields
            // "None_". A dock and most peripherals map to "USB_", while controllers, hubs and
            // ports map to "PCI_".
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetConnectionType()");
            string connection = string.Empty;

            switch (deviceType)
            {
                case "Dock":
                    connection = CONNECT_USB;
                    break;
                case "BluetoothPort":
                    connection = CONNECT_BLUETOOTH;
                    break;
                case "Audio":
                case "Camera":
                case "HIDKeyboard":
                case "HIDMouse":
                case "HIDPhone":
                case "HIDPointingDevice":
                case "MassStorageNVMe":
                case "MassStorageSata":
                case "MassStorageSCSI":
                    connection = CONNECT_USB;
                    break;
                case "Monitor":
                case "DisplayAdapter":
                    connection = CONNECT_VIDEO;
                    break;
                case "Motherboard":
                    connection = CONNECT_MOTHER_BOARD;
                    break;
                case "BluetoothController":
                case "USBController":
                case "USBHub":
                case "USBPort":
                    connection = CONNECT_PCI;
                    break;
                case PortHandler.CONNECT_NIC:
                    connection = PortHandler.CONNECT_NIC;
                    break;
                default:
                    connection = CONNECT_NONE;
                    break;
            }

            return connection + "_";
        }

        internal static string MakePortIDControllerPrefix(int deviceIndex, int controllerIndex, IDeviceList inComingList)
        {
            // Returns the last two segments of the controller's path, so "3:8:1" gives "8:1". When
            // both paths contain ALT_MODE_CONTROLLER_ID, it returns the first two segments
            // instead, giving "3:8". A controller path of fewer than two segments returns the
            // device's raw UsbPath.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered MakePortIDControllerPrefix()");
            string prefix = inComingList[deviceIndex].UsbPath;
            string[] controllerSegments = inComingList[controllerIndex].UsbPath.Split(':');

            //At least two segments are required.
            if (controllerSegments.Length > 1)
            {
                //Port Mode
                prefix = string.Format("{0}:{1}", controllerSegments[controllerSegments.Length - 2], controllerSegments[controllerSegments.Length - 1]);
                //Thunderbolt Mode
                if (inComingList[deviceIndex].UsbPath.Contains(ALT_MODE_CONTROLLER_ID) && inComingList[controllerIndex].UsbPath.Contains(ALT_MODE_CONTROLLER_ID))
                {
                    prefix = string.Format("{0}:{1}", controllerSegments[0], controllerSegments[1]);
                }
            }

            LogOut.Dbg2(((800000 + RtnCDnaDir.Code) + 13), string.Format("HubDock {0} returning controller index: {1}", inComingList[controllerIndex].Name, prefix));
            return prefix;
        }

        internal static IDeviceList AdjustPortIDByFindingEntryPoint(int deviceIndex, int hubIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Moves the PortID from the first sub-device of the same product on the same hub
            // branch to the device, then points the dock's port record at the device. If no
            // sub-device holds a PortID, nothing changes.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered AdjustPortIDByFindingEntryPoint()");

            int leafIndex = GetIndexOfSubDeviceWithPortID(deviceIndex, hubIndex, inComingList);

            if (leafIndex != -1)
            {
                // The PortID is copied before the sub-device's copy is cleared, so the device
                // never receives an empty value.
                inComingList[deviceIndex].PortID = inComingList[leafIndex].PortID;
                inComingList[leafIndex].PortID = string.Empty;

                int portIndex = inComingList[primaryIndex].FindIndexOfPortByName(inComingList[deviceIndex].PortID);

                if (portIndex != -1)
                {
                    // The port is looked up by the name just moved; if the dock has no port of
                    // that name, only the device entries change.
                    inComingList[primaryIndex].PortList[portIndex].ConnectedDevicePnpDeviceID = inComingList[deviceIndex].PNPDeviceID;
                }

                LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Found portID {0} in entry point.", inComingList[deviceIndex].PortID));
                // The log entry returned by LogOut.Normal is passed straight to each entry's
                // SendResultOut.
                inComingList[leafIndex].SendResultOut(LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Removing PortID from EntryPoint:{0}, of Type{1}", inComingList[leafIndex].DeviceID, inComingList[leafIndex].Type)));
                inComingList[deviceIndex].SendResultOut(LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("Moving PortID to device:{0}, of Type:{1}", inComingList[deviceIndex].DeviceID, inComingList[deviceIndex].Type)));
            }

            return inComingList;
        }

        internal static bool PortAssigned(string portID, IDeviceList inComingList)
        {
            // An empty portID always returns false, so unassigned devices never count as holding a
            // port. Otherwise it returns true when any entry has that exact PortID.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered CheckForAssignedPort()");
            int index = 0;
            bool found = false;

            if (portID != string.Empty)
            {
                while (!found && (index < inComingList.Count))
                {
                    if (inComingList[index].PortID == portID)
                    {
                        found = true;
                    }

                    index++;
                }
            }

            return found;
        }

        internal static IDeviceList CleanupDuplicatePortID(int deviceIndex, int compareIndex, IDeviceList inComingList)
        {
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered CleanupDuplicatePortID()");

            //Checking the UsbAddress has a fault.
                       //It can't discern between a parent device and an upstream device.
                       //           it can't discern between a bottom level and higher level hub.
            //So, we reverse to go down to the head for comparison purposes, by parentIndex.
            int parentHubIndex = -1;
            int compareParentHubIndex = -1;

            // An empty or "-1" ParentHubIndex on either entry leaves both PortIDs unchanged. Any
            // other non-numeric text makes Convert.ToInt32 throw a FormatException.
            if (inComingList[deviceIndex].ParentHubIndex != string.Empty)
            {
                parentHubIndex = System.Convert.ToInt32(inComingList[deviceIndex].ParentHubIndex);
            }

            if (inComingList[compareIndex].ParentHubIndex != string.Empty)
            {
                compareParentHubIndex = System.Convert.ToInt32(inComingList[compareIndex].ParentHubIndex);
            }

            if ((parentHubIndex != -1) && (compareParentHubIndex != -1))
            {
                // A path-prefix test on whole segments, so "1:2" is not taken as a prefix of
                // "1:21". The entry whose parent hub is deeper loses its PortID, so the device
                // nearest the dock keeps the port.
                if ((inComingList[parentHubIndex].UsbPath + ":").StartsWith(inComingList[compareParentHubIndex].UsbPath + ":"))
                {
                    // Equal parent paths also pass this first test, so when both entries share a
                    // parent hub, the entry at compareIndex loses. Entries on unrelated branches
                    // keep their ports.
                    inComingList[compareIndex].PortID = string.Empty;
                }
                else if ((inComingList[compareParentHubIndex].UsbPath + ":").StartsWith(inComingList[parentHubIndex].UsbPath + ":"))
                {
                    inComingList[deviceIndex].PortID = string.Empty;
                }
            }

            return inComingList;
        }

        internal static int GetIndexOfSubDeviceWithPortID(int deviceIndex, int hubIndex, IDeviceList inComingList)
        {
            // Returns the first sub-item in list order that has a non-empty PortID, or -1 when
            // there is none.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetIndexOfSubDeviceWithPortID()");

            System.Collections.Generic.IList<int> subDeviceIndexes = PortHandler.GetIndexesOfAllSubItemsOfThisDevice(deviceIndex, hubIndex, inComingList);
            int index = 0;
            int returnIndex = -1;
            bool found = false;

            while (!found && (index < subDeviceIndexes.Count))
            {
                if (subDeviceIndexes[index] != -1)
                {
                    if (inComingList[subDeviceIndexes[index]].PortID != string.Empty)
                    {
                        found = true;
                        returnIndex = subDeviceIndexes[index];
                    }
                }

                index++;
            }

            return returnIndex;
        }

        internal static System.Collections.Generic.IList<int> GetIndexesOfAllSubItemsOfThisDevice(int deviceIndex, int hubIndex, IDeviceList inComingList)
        {
            // Collects entries below the same hub port as the device whose DeviceID contains the
            // device's VID/PID text. For example, with the hub at "1:4" and the device at
            // "1:4:2:3", the entry "1:4:2:1" is included and "1:4:3:1" is not. If that text is
            // empty, every DeviceID passes the contains test.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetIndexesOfAllSubItemsOfThisDevice()");
            System.Collections.Generic.IList<int> returnValues = new System.Collections.Generic.List<int>();
            string searchThis = Formatting.CollectPIDVIDSubstring(inComingList[deviceIndex].DeviceID).ToLower();
            int index = 0;

            string[] hubAddress = inComingList[hubIndex].UsbPath.Split(':');
            string[] deviceAddress = inComingList[deviceIndex].UsbPath.Split(':');
            //Search the devices for devices connected to the same controller, but that are not the device.

            while (index < inComingList.Count)
            {
                string[] candidateAddress = inComingList[index].UsbPath.Split(':');

                // The device must sit deeper than the hub; otherwise the result is an empty list.
                if (deviceAddress.Length > hubAddress.Length)
                {
                    if ((candidateAddress.Length > hubAddress.Length) &&
                       (inComingList[index].DeviceID.ToLower().Contains(searchThis)) && (index != deviceIndex) &&
                       ((inComingList[index].UsbPath + ":").StartsWith(inComingList[hubIndex].UsbPath + ":")) &&
                       (deviceAddress[hubAddress.Length] == candidateAddress[hubAddress.Length]))
                    {
                        returnValues.Add(index);
                    }
                }

                index++;
            }

            return returnValues;
        }

        internal static string PortIDFoundInDock(string currentPortID, System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds)
        {
            // Asks each port in order whether the connection ID is among its hub IDs and returns
            // the first port name found. An empty connection ID or an empty port list gives an
            // empty string.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered PortIDFoundInDock()");
            string returnString = string.Empty;
            bool found = false;
            int index = 0;

            if ((portIds.Count > 0) && (currentPortID != string.Empty))
            {
                while (!found && (index < portIds.Count))
                {

                    returnString = portIds[index].IdInHubList(currentPortID);

                    if (returnString != string.Empty)
                    {
                        found = true;
                        LogOut.Normal((500000 + RtnCDnaDir.Code), string.Format("PortID:{0} found that uses connectionID:{1}", returnString, currentPortID));
                    }

                    index++;
                }
            }

            return returnString;
        }
        #region Port handler ConnectDeviceToPrimaryHub

        internal static bool DeviceIsConnectedtoUsbHubInPrimary(int deviceIndex, int primaryIndex, IDeviceList inComingList)
        {
            // The check also overwrites the device's ParentHubIndex as a side effect.
            return (GetIndexOfPrimaryHubDeviceIsConnectedTo(deviceIndex, primaryIndex, inComingList) != -1);
        }

        /// <summary>
        /// Finds the index of the dock hub the device is connected to and stores it as the device's parent hub index
        /// </summary>
        /// <param name="deviceIndex"></param>
        /// <param name="primaryIndex"></param>
        /// <param name="inComingList"></param>
        /// <returns></returns>
        internal static int GetIndexOfPrimaryHubDeviceIsConnectedTo(int deviceIndex, int primaryIndex, IDeviceList inComingList)
        {
            // Searches the device's parent IDs for any of the dock's hub IDs and returns the list
            // index of the matched parent, or -1. ParentHubIndex is overwritten on every call,
            // with "-1" when nothing matches. If the dock lists no sub-devices, there are no hubs
            // to try and the result is -1.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entering GetIndexOfPrimaryHubDeviceIsConnectedTo()");
            int[] hubIndexes = new int[] { }; 
            System.Collections.Generic.IList<string> databaseHubs = PortHandler.GetDatabaseHubsFromDock(primaryIndex, inComingList, ref hubIndexes);
            int hubIndex = 0;
            int returnIndex = -1;
            string foundID = string.Empty;

            while (hubIndex < databaseHubs.Count)
            {
                // Passing the previous match back in means a later hub replaces it only if it
                // matches nearer the end of ParentIDList. Whatever the hub order, the match
                // nearest the end wins.
                foundID = PortHandler.GetMatchingIDInParentList(deviceIndex, databaseHubs[hubIndex], inComingList, foundID);

                if (foundID != string.Empty)
                {
                    returnIndex = inComingList.FindFirstIndexByFullDeviceID(foundID);
                }

                hubIndex++;
            }

            inComingList[deviceIndex].ParentHubIndex = returnIndex.ToString();
            return returnIndex;
        }

        internal static int GetIndexOfPrimaryDeviceRootHub(int primaryIndex, IDeviceList inComingList)
        {
            // Finds the first entry whose DeviceID is exactly "USB\ROOT_HUB30" and whose instance
            // ID occurs, case-insensitively, in the dock's flattened parent list. When none
            // matches, it returns 0, the first list index, rather than -1.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entering GetIndexOfPrimaryDeviceRootHub()");
            int index = 0;
            int hubIndex = index;
            bool found = false;
            string hubParentList = Formatting.FlattenStringArray(inComingList[primaryIndex].ParentIDList);

            while (!found && (index < inComingList.Count))
            {
                if ((inComingList[index].DeviceID == "USB\\ROOT_HUB30") && (hubParentList.ToLower().Contains(inComingList[index].DeviceInstanceID.ToLower())))
                {
                    found = true;
                    hubIndex = index;
                }

                index++;
            }

            return hubIndex;
        }

        internal static int GetIndexOfPrimaryHubFromDBPID(string dbHubId, int primaryIndex, IDeviceList inComingList)
        {
            // Finds the first entry whose DeviceID contains dbHubId case-insensitively and ends in
            // the same four characters. Both strings need at least four characters, or Substring
            // throws. Returns -1 when none matches.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetIndexOfPrimaryHubFromDBPID()");
            int index = 0;
            int hubIndex = -1;
            bool found = false;

            while (!found && (index < inComingList.Count))
            {
                if (inComingList[index].DeviceID.ToLower().Contains(dbHubId.ToLower()) && (inComingList[index].DeviceID.Substring(inComingList[index].DeviceID.Length - 4).ToLower() == dbHubId.Substring(dbHubId.Length - 4).ToLower()))
                {
                    found = true;
                    hubIndex = index;
                }

                index++;
            }

            return hubIndex;
        }

        internal static string GetPortHub(int indexOfHubToTest, int primaryIndex, IDeviceList inComingList)
        {
            // Finds the short ID used as the hub part of a connection ID. It takes the first
            // stored dock hub ID contained in the hub's DeviceID. A hub index of -1 returns an
            // empty string.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entering GetPortHub()");
            System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds = inComingList[primaryIndex].PortList;
            int index = 0;
            bool nameFound = false;
            int rootIndex = PortHandler.GetIndexOfPrimaryDeviceRootHub(primaryIndex, inComingList);
            string returnString = string.Empty;

            if (indexOfHubToTest != -1)
            {
                // Without a stored match, the last eight characters of the DeviceID are returned;
                // shorter IDs make Substring throw.
                returnString = inComingList[indexOfHubToTest].DeviceID.Substring(inComingList[indexOfHubToTest].DeviceID.Length - 8);
                System.Collections.Generic.IList<string> storedHubs = PortHandler.GetStoredPIDNumbers(portIds);

                while (!nameFound && (index < storedHubs.Count))
                {
                    LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Comparing Porthub {0} against stored ID {1}", inComingList[indexOfHubToTest].DeviceID, storedHubs[index]));

                    if (inComingList[indexOfHubToTest].DeviceID.ToLower().Contains(storedHubs[index].ToLower()))
                    {
                        // A USB3 root hub counts as the dock's own only if it is the root hub
                        // found in the dock's parent chain. Any other root hub is labelled "S_H3".
                        if (!inComingList[indexOfHubToTest].DeviceID.ToLower().Contains("root_hub30") || (indexOfHubToTest == PortHandler.GetIndexOfPrimaryDeviceRootHub(primaryIndex, inComingList)))
                        {
                            // The first four characters of the stored ID are dropped, so a stored
                            // "pid_0abc" gives "0abc".
                            returnString = storedHubs[index].Substring(4);
                            nameFound = true;
                            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Port hub found and ID changed to {0}", returnString));
                        }
                        else
                        {
                            returnString = "S_H3";
                            nameFound = true;
                            LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("System Root Hub found and ID changed to {0}", returnString));
                        }
                    }

                    index++;
                }
            }

            if (!nameFound)
            {
                LogOut.Dbg2((800000 + RtnCDnaDir.Code), string.Format("Hub:{0} NOT found in stored list", returnString));
            }

            return returnString;
        }


        internal static string MakePortHub(int deviceIndex, IDeviceList inComingList)
        {
            // Returns "S_" followed by the short form of the ancestor hub's ID at the device's
            // parent USB path. When no such hub is found, the ID is empty and the result is just
            // "S_".
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered MakePortHub()");
            string returnString = string.Empty;

            string searchUSBPath = PortHandler.GetHubUSBPathFromDeviceUSBPath(deviceIndex, inComingList);

            string hubDeviceID = PortHandler.GetDeviceIDAtUSBPath(deviceIndex, searchUSBPath, inComingList);
            returnString += "S_" +  StripOutHubIDForPort(hubDeviceID);

            return returnString;
        }

        internal static string GetHubUSBPathFromDeviceUSBPath(int deviceIndex, IDeviceList inComingList)
        {
            // Drops the last two segments of a non-hub device's path, or the last one for a name
            // containing "Hub". "1:4:2:3" gives "1:4" or "1:4:2" respectively. Paths with too few
            // segments give an empty string.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetHubUSBPathFromDeviceUSBPath()");
            string[] portAddress = inComingList[deviceIndex].UsbPath.Split(':');
            string searchUSBPath = string.Empty;
            int lessHubs = 2;

            if (inComingList[deviceIndex].Name.Contains("Hub"))
            {
                lessHubs = 1;
            }

            for (int i = 0; i < portAddress.Length - lessHubs; i++)
            {
                searchUSBPath += portAddress[i];

                // A colon is written after every kept segment except the last one.
                if (i < (portAddress.Length - (lessHubs + 1)))
                {
                    searchUSBPath += ":";
                }
            }

            return searchUSBPath;
        }

        //This definitely adds a layer of complexity by using a string search of a controller list for a controller in USB address, but currently there appears to be insufficient USB Path info from th OS.
        internal static string GetDeviceIDAtUSBPath(int deviceIndex, string searchUSBPath, IDeviceList inComingList)
        {
            // Returns the PNPDeviceID of the first entry whose UsbPath equals searchUSBPath
            // exactly and whose DeviceID occurs in the device's own parent list. The parent-list
            // test limits the match to the device's ancestors. The result is empty if none is
            // found.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetDeviceIDAtUSBPath()");
            string returnString = string.Empty;
            string controllerParentList = PortHandler.MergeParentListAsSingleString(deviceIndex, inComingList).ToLower();

            int index = 0;
            bool found = false;

            while (!found && (index < inComingList.Count))
            {
                if ((inComingList[index].UsbPath == searchUSBPath) && controllerParentList.Contains(inComingList[index].DeviceID.ToLower()))
                {
                    found = true;
                    returnString = inComingList[index].PNPDeviceID;
                }

                index++;
            }

            return returnString;
        }

        internal static string MergeParentListAsSingleString(int deviceIndex, IDeviceList inComingList)
        {
            return Formatting.FlattenStringArray(inComingList[deviceIndex].ParentIDList);
        }

        internal static System.Collections.Generic.IList<string> GetStoredPIDNumbers(System.Collections.Generic.IList<IXVEVO.Vision.HW.Devices.Dock.PortItem> portIds)
        {
            // Returns the HubIDs of the first port named exactly "Hubs", compared
            // case-sensitively, or an empty list when there is no such port.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetStoredPIDNumbers()");
            System.Collections.Generic.IList<string> returnList = new System.Collections.Generic.List<string>();
            int index = 0;
            bool found = false;

            while (!found && (index < portIds.Count))
            {
                if (portIds[index].Name == "Hubs")
                {
                    returnList = portIds[index].HubIDs;
                    found = true;
                }

                index++;
            }

            return returnList;
        }

        internal static System.Collections.Generic.IList<string> GetDatabaseHubsFromDock(int primaryIndex, IDeviceList inComingList, ref int[] listIndexes)
        {
            // Collects the dock's sub-device IDs whose first matching list entry has "Hub" in its
            // name. Their list indexes are appended to listIndexes, which is extended rather than
            // reset.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entering GetDatabaseHubsFromDock()");
            System.Collections.Generic.IList<string> dockHubDeviceIDs = new System.Collections.Generic.List<string>();
            string[] hubs = inComingList[primaryIndex].SubDeviceIdCollection;

            if (hubs.Length != 0)
            {
                for (int hub = 0; hub < hubs.Length; hub++)
                {
                    int index = inComingList.FindFirstIndexByDeviceID(hubs[hub]);

                    if ((index != -1) && inComingList[index].Name.Contains("Hub"))
                    {
                        dockHubDeviceIDs.Add(hubs[hub]);
                        listIndexes = AddValueToIntArray(listIndexes, index);
                    }
                }

                // Appended only when the dock lists any sub-device IDs. Any parent with device ID
                // USB\ROOT_HUB30 then matches, not only the dock's own root hub, and GetPortHub
                // tells the two apart. The index recorded is 0 when no dock root hub is found.
                dockHubDeviceIDs.Add("USB\\ROOT_HUB30");
                listIndexes = AddValueToIntArray(listIndexes, PortHandler.GetIndexOfPrimaryDeviceRootHub(primaryIndex, inComingList));
            }

            return dockHubDeviceIDs;
        }

        internal static int[] AddValueToIntArray(int[] inComingArray, int intValue)
        {
            // Returns a new array one element longer, with the value at the end; the input array
            // is left unchanged.
            int[] outComingArray = new int[inComingArray.Length + 1];
            inComingArray.CopyTo(outComingArray, 0);
            outComingArray[outComingArray.Length - 1] = intValue;

            return outComingArray;
        }

        internal static string GetMatchingIDInParentList(int deviceIndex, string searchDeviceID, IDeviceList inComingList, string lastIdFound = "")
        {
            // Scans ParentIDList from its last entry toward the first. It stops at an entry equal
            // to lastIdFound or at one whose device-ID part equals searchDeviceID, both compared
            // case-insensitively, and returns the whole parent entry. It returns an empty string
            // when neither is found.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered GetDeviceIDInParentList()");
            bool found = false;
            string[] parentList = inComingList[deviceIndex].ParentIDList;
            string formattedParentID = string.Empty;
            string returnString = string.Empty;

            int index = parentList.Length - 1;

            while (!found && (index >= 0))
            {
                formattedParentID = Formatting.CollectOnlyDeviceID(parentList[index]);

                if ((parentList[index].ToLower() == lastIdFound.ToLower()) || (formattedParentID.ToLower() == searchDeviceID.ToLower()))
                {
                    found = true;
                    returnString = parentList[index];
                }
                else
                {
                    index--;
                }
            }

            if (!found)
            {
                returnString = string.Empty;
            }

            return returnString;
        }

        #endregion

        #region Port Handler PortIDDeviceConnectedTo
        
        internal static string FindDeviceUSBController(int deviceIndex, IDeviceList inComingList)
        {
            // Scans the parent IDs from the last toward the first and returns the DeviceID of the
            // first one that is listed with Type "USBController", or an empty string.
            LogOut.Dbg3((800000 + RtnCDnaDir.Code), "Entered FindDeviceUSBController()");
            string returnString = string.Empty;
            string[] parentIDList = inComingList[deviceIndex].ParentIDList;
            int index = parentIDList.Length - 1;

            bool found = false;
            int hubIndex = 0;

            while (!found && (index >= 0))
            {
                // Each parent entry is reduced to its device-ID part and matched against the list
                // by device ID, so the first entry with that ID is the one whose Type is checked.
                hubIndex = inComingList.FindFirstIndexByDeviceID(Formatting.CollectOnlyDeviceID(parentIDList[index]));

                if ((hubIndex != -1) && inComingList[hubIndex].Type == "USBController")
                {
                    found = true;
                    returnString = inComingList[hubIndex].DeviceID;
                }

                index--;
            }

            return returnString;
        }
        #endregion 
    }
}
