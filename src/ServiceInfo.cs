namespace Gurock.SmartInspect.Router
{
    /// <summary>
    /// What ServiceManager registers; a null ServiceUser runs the service as the system account.
    /// </summary>
    public class ServiceInfo
    {
        public string ShortName { get; set; }

        public string DisplayName { get; set; }

        public string ServicePath { get; set; }

        public string ServiceUser { get; set; }
    }
}
