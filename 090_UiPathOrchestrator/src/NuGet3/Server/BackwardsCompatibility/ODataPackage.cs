/*
 * Carries one package's metadata in the shape of a NuGet v2 OData entry.
 * ODataActionHandlerMiddleware fills it by projecting package definitions with AutoMapper.
 * PackageFeedWriter serializes one per Atom entry with XmlSerializer.
 */
using System.Xml.Serialization;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    /// <summary>
    /// When serialized, the root is a properties element in the metadata namespace, and each public
    /// property becomes a child element in the dataservices namespace. Property names are therefore
    /// the element names that clients read.
    /// </summary>
    [XmlType(Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices")]
    [XmlRoot(ElementName = "properties", Namespace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata")]
    public sealed class ODataPackage
    {
        public string Id { get; set; }

        public string Version { get; set; }

        public string NormalizedVersion { get; set; }

        public string Authors { get; set; }

        public string Copyright { get; set; }

        public DateTime Created { get; set; }

        public string Dependencies { get; set; }

        public string Description { get; set; }

        public int DownloadCount { get; set; }

        public string IconUrl { get; set; }

        public bool IsLatestVersion { get; set; }

        public bool IsAbsoluteLatestVersion { get; set; }

        public bool IsPrerelease { get; set; }

        public string Language { get; set; }

        public DateTime LastUpdated { get; set; }

        public DateTime Published { get; set; }

        public string PackageHash { get; set; }

        public string PackageHashAlgorithm { get; set; }

        public long PackageSize { get; set; }

        public string ProjectUrl { get; set; }

        public string ReportAbuseUrl { get; set; }

        public string ReleaseNotes { get; set; }

        public bool RequireLicenseAcceptance { get; set; }

        public string Summary { get; set; }

        public string Tags { get; set; }

        public string Title { get; set; }

        public int VersionDownloadCount { get; set; }

        public string MinClientVersion { get; set; }

        /// <summary>
        /// Filled from the definition's LastUpdated rather than by matching name.
        /// </summary>
        public DateTime LastEdited { get; set; }

        public string LicenseUrl { get; set; }
    }
}
