/*
 * Adapts a stored package definition to the IPackageMetadata view, passing most fields straight
 * through. The version is parsed from the entity's string on first access and then cached, so
 * repeated reads reuse one NuGetVersion. URL strings are parsed leniently: relative or absolute
 * forms are accepted, and unparseable or missing values give null instead of throwing. DownloadUrl
 * is always null.
 */
using System;
using System.Threading;
using NuGet.Versioning;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores {
    internal sealed class PackageDefinitionWrapper : IPackageMetadata
    {
        private readonly UiPackageDefinition _entity;
        private NuGetVersion _version;

        public PackageDefinitionWrapper(UiPackageDefinition entity)
        {
            _entity = entity;
        }

        public string Id => _entity.Identifier;

        /// <summary>
        /// EnsureInitialized treats a null field as unset; concurrent first reads may each run the
        /// parse, but only one result is stored and returned to all.
        /// </summary>
        public NuGetVersion Version => LazyInitializer.EnsureInitialized(ref _version,
            () => _entity.Version.ToNuGetVersion());

        public string Title => _entity.Title;

        public string Authors => _entity.Authors;

        public string Description => _entity.Description;

        public string Summary => _entity.Summary;

        public string ReleaseNotes => _entity.ReleaseNotes;

        public string Tags => _entity.Tags;

        public DateTime? Published => _entity.Published;
        public bool Listed => _entity.Listed;

        public Uri DownloadUrl => null;

        public Uri IconUrl => Uri.TryCreate(_entity.IconUrl, UriKind.RelativeOrAbsolute, out var uri) ? uri : null;
        public Uri LicenseUrl => Uri.TryCreate(_entity.LicenseUrl, UriKind.RelativeOrAbsolute, out var uri) ? uri : null;
        public Uri ProjectUrl => Uri.TryCreate(_entity.ProjectUrl, UriKind.RelativeOrAbsolute, out var uri) ? uri : null;
    }
}
