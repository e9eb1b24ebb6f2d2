/*
 * Static helpers that forward device lookups to the DBHandler held by the DirectorData singleton,
 * using the DeviceID of the device passed in. Some results are returned unchanged. Others are
 * reshaped: attribute records become PortItem objects, and basic info writes the Model property
 * onto the caller's device. The last method asks the solution handler for solutions of a
 * placeholder device and keeps at most one whose name mentions "scan".
 */
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Dock;
using IXVEVO.Vision.Models.DNA;
using System.Collections.Generic;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public static class DBHandler
    {
        /// <summary>
        /// Get device port whose connected to network
        /// </summary>
        /// <param name="incoming"></param>
        /// <returns></returns>
        public static IList<PortItem> GetDevicePortsFromDB(IDeviceItem incoming)
        {
            // incoming is dereferenced without a check, so it must not be null.
            List<DeviceAttribute> attributelist = DirectorData.GetInstance().DBHandler.GetDeviceAttributesFromDB(incoming.DeviceID);
            IList<PortItem> ports = new List<PortItem>();
            // A null or empty attribute list gives an empty port list, never null.
            if (attributelist != null && attributelist.Count > 0)
            {
                foreach (DeviceAttribute entity in attributelist)
                {
                    ports.Add(new PortItem(entity));
                }
            }

            return ports;
        }

        public static IList<IList<DeviceConfiguration>> GetDeviceConfigurationsFromDB(IDeviceItem inComing)
        {
            return DirectorData.GetInstance().DBHandler.GetDeviceConfigurations(inComing.DeviceID);
        }

        public static IDeviceItem FillDeviceBasicInfoFromDB(IDeviceItem inComing)
        {
            // A null device is returned as null with no lookup.
            if (inComing != null)
            {
                var device = DirectorData.GetInstance().DBHandler.GetDeviceBasicInfoFromDB(inComing.DeviceID);
                if (device != null)
                {
                    // Only Model is copied. If the lookup finds nothing, the device comes back
                    // untouched.
                    inComing.SetProperty("Model", device.Model, "string");
                }
            }

            return inComing;
        }

        public static IList<string> GetAllDeviceIDsFromDB()
        {
            return DirectorData.GetInstance().DBHandler.GetAllDeviceIDsFromDB();
        }

        public static IList<UISolution> FindAndReturnTheRescanSolution()
        {
            IDeviceItem notFoundScanSolutionDevice = new DeviceItem();
            // A new DeviceItem whose DeviceID is "empty" is the device passed to
            // FillSolutionsForDevice.
            notFoundScanSolutionDevice.DeviceID = "empty";
            IList<UISolution> listOfSolutions = DirectorData.GetInstance().SolutionHdlr.FillSolutionsForDevice(notFoundScanSolutionDevice);
            IList<UISolution> rescanSolution = new List<UISolution>();
            bool foundRescanSolution = false;
            // The loop stops at the first match. For example, from "Reset", "Rescan" and "Scan
            // port" it returns only "Rescan", so the list holds zero or one item.
            for (int i = 0; i < listOfSolutions.Count && !foundRescanSolution; i++)
            {
                if (listOfSolutions[i].SolutionName.ToLower().Contains("scan"))
                {
                    foundRescanSolution = true;
                    rescanSolution.Add(listOfSolutions[i]);
                }
            }
            return rescanSolution;
        }
    }
}
