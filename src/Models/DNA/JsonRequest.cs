namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// A request from the UI: the action and the device it is for.
    /// </summary>
    public class JsonRequest
    {
        /// <summary>
        /// The action, such as "initialize" or "Solution: HealthCheck-Status".
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// The instance ID of the device.
        /// </summary>
        public string InstanceID { get; set; }

        /// <summary>
        /// Parameters of the action.
        /// </summary>
        public string Parameters { get; set; }
    }
}
