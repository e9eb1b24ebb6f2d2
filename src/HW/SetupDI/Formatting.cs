using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace IXVEVO.Vision.HW.SetupDI
{
    /// <summary>
    /// Helpers for Windows device IDs and their lists.
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// A list of the items.
        /// </summary>
        public static IList<string> ConvertStringArrayToIList(string[] items)
        {
            return new List<string>(items);
        }

        /// <summary>
        /// The items joined by ','.
        /// </summary>
        public static string FlattenStringArray(string[] items)
        {
            return items == null ? string.Empty : string.Join(",", items);
        }

        /// <summary>
        /// The device ID of a full instance path: "USB\VID_2109&amp;PID_0820\5&amp;2C1A&amp;0&amp;1"
        /// gives "USB\VID_2109&amp;PID_0820".
        /// </summary>
        public static string CollectOnlyDeviceID(string pnpDeviceID)
        {
            string[] parts = pnpDeviceID.Split('\\');
            return parts.Length > 2 ? parts[0] + "\\" + parts[1] : pnpDeviceID;
        }

        /// <summary>
        /// The "VID_xxxx&amp;PID_xxxx" part of an ID, or the ID itself when it has none.
        /// </summary>
        public static string CollectPIDVIDSubstring(string deviceID)
        {
            Match match = Regex.Match(deviceID, "VID_[0-9A-F]{4}&PID_[0-9A-F]{4}", RegexOptions.IgnoreCase);
            return match.Success ? match.Value : deviceID;
        }
    }
}
