namespace IXVEVO.Vision.Utils.MgrTran.Resources
{
    /// <summary>
    /// Message IDs of TRStrings.resx that the code names directly.
    /// </summary>
    public static class TRStrings
    {
        /// <summary>
        /// "{0} solutions added to device {1}."
        /// </summary>
        public const string Info_Solutions_Added_Device = "Info_Solutions_Added_Device";
    }
}
