namespace UiPath.Studio.TMHApi.Models
{
    /// <summary>
    /// Test manager project
    /// </summary>
    public sealed class Project
    {
        public string Id { get; set; }

        /// <summary>
        /// The project prefix
        /// </summary>
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
