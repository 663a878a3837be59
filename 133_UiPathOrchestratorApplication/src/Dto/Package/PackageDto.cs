/*
 * Describes one package version for API responses and is the shared base of library and process
 * packages; Normalize fills the local Published time from the stored UTC value.
 */
using System;
using System.Runtime.Serialization;
using Abp.Application.Services.Dto;
using Abp.Timing;
using Newtonsoft.Json;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Application.Dto.Package
{
    public abstract class PackageDto : EntityDto<string>
    {
        public string Title { get; set; }
        public string Version { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }

        [JsonIgnore]
        public DateTime? Published { get; set; }

        /// <summary>
        /// PublishedUtc is marked to be skipped by data-contract serialization, while Published is
        /// skipped by Json.NET.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? PublishedUtc { get; set; }
        [JsonIgnore]
        public bool IsLatestVersion { get; set; }
        public string OldVersion { get; set; }
        public string ReleaseNotes { get; set; }
        public string Authors { get; set; }
        public ProjectType ProjectType { get; set; }
    }

    public static class PackageDtoExtensions
    {
        public static T Normalize<T>(this T package) where T : PackageDto
        {
            // When PublishedUtc is null, Published keeps its value; the same instance is returned
            // so calls can be chained.
            if (package.PublishedUtc.HasValue)
            {
                package.Published = Clock.Normalize(package.PublishedUtc.Value);
            }
            return package;
        }
    }
}
