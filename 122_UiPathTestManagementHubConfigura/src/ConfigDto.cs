/*
 * Root configuration object that Newtonsoft.Json fills from a JSON document whose top-level
 * camelCase keys each map to one section DTO. A section absent from the JSON stays null, so
 * callers must check it before dereferencing. Every property is virtual, letting subclasses or
 * test doubles override individual sections.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class ConfigDto
{
    /// <summary>
    /// Deserialized independently of BasicConfiguration, so a document may fill either, both or
    /// neither.
    /// </summary>
    [Obsolete("Use BasicConfiguration instead")]
    [JsonProperty("endpoints")]
    public virtual EndpointsDto Endpoints { get; set; }

    [JsonProperty("basicConfiguration")]
    public virtual BasicConfigurationDto BasicConfiguration { get; set; }
    [JsonProperty("identityServerConfiguration")]
    public virtual IdentityServerConfigurationDto IdentityServerConfiguration { get; set; }
    [JsonProperty("storageConfiguration")]
    public virtual StorageConfigurationDto StorageConfiguration { get; set; }
    [JsonProperty("searchConfiguration")]
    public virtual SearchConfigurationDto SearchConfiguration { get; set; }
    [JsonProperty("platformConfiguration")]
    public virtual PlatformConfigurationDto PlatformConfiguration { get; set; }
    /// <summary>
    /// Keyed by ConnectorType, so each connector type holds at most one OAuth client entry.
    /// </summary>
    [JsonProperty("oauthConnectorConfiguration")]
    public virtual IDictionary<ConnectorType, OAuthConnectorConfigurationDto> OAuthConnectorConfiguration { get; set; }
    [JsonProperty("applicationConfiguration")]
    public virtual ApplicationConfigurationDto ApplicationConfiguration { get; set; }
    [JsonProperty("projectMigrationConfiguration")]
    public virtual ProjectMigrationConfigurationDto ProjectMigrationConfiguration { get; set; }
}
