/*
 * The JSON shape of a tenant migration record, with explicit camelCase property names. Role and
 * Status go out as enum names rather than numbers through StringEnumConverter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;

namespace UiPath.TestManagementHub.TenantMigration.Abstractions.DTOs;

public class TenantMigrationDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("migrationCorrelationId")]
    public string MigrationCorrelationId { get; set; }

    [JsonProperty("tenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// With StringEnumConverter, TenantMigrationRole.Destination is written as "Destination", not
    /// 2.
    /// </summary>
    [JsonProperty("role"), JsonConverter(typeof(StringEnumConverter))]
    public TenantMigrationRole Role { get; set; }

    [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))]
    public TenantMigrationStatus Status { get; set; }

    [JsonProperty("startTime")]
    public DateTime? StartTime { get; set; }

    /// <summary>
    /// Stays null while the migration has no end, so callers must handle a missing value.
    /// </summary>
    [JsonProperty("endTime")]
    public DateTime? EndTime { get; set; }

    [JsonProperty("created")]
    public DateTime Created { get; set; }
}
