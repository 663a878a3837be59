namespace UiPath.Studio.TMHApi.Models
{
    /// <summary>
    /// Test manager server details
    /// </summary>
    public sealed class ServerInfo
    {
        public string Version { get; set; }
    }
}
