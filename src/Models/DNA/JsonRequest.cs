namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// A request from the UI: the action and the device it is for.
    /// </summary>
    public class JsonRequest
    {
        public string Action { get; set; }

        public string InstanceID { get; set; }

        public string Parameters { get; set; }
    }
}
