namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// A package by id and version, in the form the settings store keeps.
    /// </summary>
    public sealed class Package
    {
        public string Id { get; set; }

        public string Version { get; set; }
    }
}
