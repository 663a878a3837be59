// Stand-in for the maker's NuGet v3 protocol library: the JSON API's resources, with the wire
// names of the NuGet v3 protocol (registration index, page and leaf, the package versions list,
// search results); versions and ranges are written as their text.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using NuGet.Protocol;
using NuGet.Versioning;

namespace UiPath.Orchestrator.NuGet3.Protocol.JsonApi
{
    public sealed class DependencyItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("range")]
        [JsonConverter(typeof(VersionRangeConverter))]
        public VersionRange Range { get; set; }
    }

    /// <summary>
    /// A null target framework is the group for any framework.
    /// </summary>
    public sealed class DependencyGroupItem
    {
        [JsonProperty("targetFramework", NullValueHandling = NullValueHandling.Ignore)]
        public string TargetFramework { get; set; }

        [JsonProperty("dependencies", NullValueHandling = NullValueHandling.Ignore)]
        public List<DependencyItem> Dependencies { get; set; }
    }

    public sealed class RegistrationCatalogEntry
    {
        [JsonProperty("@id")]
        public string CatalogUrl { get; set; }

        [JsonProperty("id")]
        public string PackageId { get; set; }

        [JsonProperty("version")]
        [JsonConverter(typeof(NuGetVersionConverter))]
        public NuGetVersion Version { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("authors")]
        public string Authors { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("iconUrl")]
        public string IconUrl { get; set; }

        [JsonProperty("licenseUrl")]
        public string LicenseUrl { get; set; }

        [JsonProperty("projectUrl")]
        public string ProjectUrl { get; set; }

        [JsonProperty("minClientVersion")]
        public string MinClientVersion { get; set; }

        [JsonProperty("requireLicenseAcceptance")]
        public bool RequireLicenseAcceptance { get; set; }

        [JsonProperty("listed")]
        public bool Listed { get; set; }

        [JsonProperty("published")]
        public DateTime? Published { get; set; }

        [JsonProperty("downloads")]
        public long Downloads { get; set; }

        [JsonProperty("hasReadme")]
        public bool HasReadme { get; set; }

        [JsonProperty("packageContent")]
        public Uri PackageContent { get; set; }

        [JsonProperty("dependencyGroups")]
        public List<DependencyGroupItem> DependencyGroups { get; set; }
    }

    public sealed class RegistrationPageItem
    {
        [JsonProperty("@id")]
        public string LeafUrl { get; set; }

        [JsonProperty("packageContent")]
        public Uri PackageContent { get; set; }

        [JsonProperty("catalogEntry")]
        public RegistrationCatalogEntry CatalogEntry { get; set; }
    }

    public sealed class RegistrationPage
    {
        [JsonProperty("@id")]
        public string PageUrl { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("lower")]
        [JsonConverter(typeof(NuGetVersionConverter))]
        public NuGetVersion Lower { get; set; }

        [JsonProperty("upper")]
        [JsonConverter(typeof(NuGetVersionConverter))]
        public NuGetVersion Upper { get; set; }

        [JsonProperty("items")]
        public List<RegistrationPageItem> Items { get; set; }
    }

    public sealed class RegistrationIndexResource
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("totalDownloads")]
        public long TotalDownloads { get; set; }

        [JsonProperty("items")]
        public List<RegistrationPage> Items { get; set; }
    }

    public sealed class RegistrationLeaf
    {
        [JsonProperty("@id")]
        public string RegistrationLeafUrl { get; set; }

        [JsonProperty("registration")]
        public string RegistrationIndexUrl { get; set; }

        [JsonProperty("packageContent")]
        public string PackageContentUrl { get; set; }

        [JsonProperty("listed")]
        public bool Listed { get; set; }

        [JsonProperty("published")]
        public DateTime? Published { get; set; }

        [JsonProperty("downloads")]
        public long Downloads { get; set; }
    }

    /// <summary>
    /// The versions of a package in the package content resource.
    /// </summary>
    public sealed class PackageContentVersions
    {
        [JsonProperty("versions", ItemConverterType = typeof(NuGetVersionConverter))]
        public List<NuGetVersion> Versions { get; set; }
    }

    public sealed class SearchPackageVersion
    {
        [JsonProperty("@id")]
        public string RegistrationLeafUrl { get; set; }

        [JsonProperty("version")]
        [JsonConverter(typeof(NuGetVersionConverter))]
        public NuGetVersion Version { get; set; }

        [JsonProperty("downloads")]
        public long Downloads { get; set; }
    }

    public sealed class SearchPackage
    {
        [JsonProperty("registration")]
        public string RegistrationIndexUrl { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("version")]
        [JsonConverter(typeof(NuGetVersionConverter))]
        public NuGetVersion Version { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("authors")]
        public List<string> Authors { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        [JsonProperty("iconUrl")]
        public string IconUrl { get; set; }

        [JsonProperty("licenseUrl")]
        public string LicenseUrl { get; set; }

        [JsonProperty("projectUrl")]
        public string ProjectUrl { get; set; }

        [JsonProperty("totalDownloads")]
        public long TotalDownloads { get; set; }

        [JsonProperty("versions")]
        public List<SearchPackageVersion> Versions { get; set; }
    }

    public sealed class SearchContext
    {
        [JsonProperty("@vocab")]
        public string Vocab { get; set; }

        [JsonProperty("@base")]
        public string Base { get; set; }

        /// <summary>
        /// The search results' context: the NuGet schema as vocabulary, the registrations as base.
        /// </summary>
        public static SearchContext Create(string registrationBaseUrl)
            => new SearchContext { Vocab = "http://schema.nuget.org/schema#", Base = registrationBaseUrl };
    }

    public sealed class SearchResource
    {
        [JsonProperty("@context")]
        public SearchContext Context { get; set; }

        [JsonProperty("totalHits")]
        public int TotalHits { get; set; }

        [JsonProperty("data")]
        public List<SearchPackage> Data { get; set; }
    }
}
