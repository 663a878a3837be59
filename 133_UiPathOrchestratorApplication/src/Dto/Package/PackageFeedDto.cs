/*
 * Carries a package feed's settings: purpose, visibility, read and publish URLs, API-key or basic
 * credentials, an optional folder and the project types it accepts.
 */
using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Application.Dto.Package
{
    public class PackageFeedDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        /// <summary>
        /// StringEnumConverter writes Purpose and AuthenticationType as enum names instead of
        /// numbers.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FeedType Purpose { get; set; }
        public bool IsPublic { get; set; }
        public bool IsExternal { get; set; }
        public string FeedUrl { get; set; }
        public string PublishUrl { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public FeedAuthenticationType AuthenticationType { get; set; }
        public string ApiKey { get; set; }
        public string BasicUserName { get; set; }
        public string BasicPassword { get; set; }
        public long? FolderId { get; set; }
        /// <summary>
        /// Each list item is written as its enum name; the list starts empty, not null.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public IList<ProjectType> SupportedProjectTypes { get; set; } = new List<ProjectType>();
    }
}
