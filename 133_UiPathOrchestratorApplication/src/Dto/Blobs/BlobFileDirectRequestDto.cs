using System;
using UiPath.Orchestrator.Core.Enums;

namespace UiPath.Orchestrator.Application.Dto.Blobs;

/// <summary>
/// Short property names keep the serialized request compact. Ex is the expiry as an absolute offset
/// timestamp.
/// </summary>
public sealed class BlobFileDirectRequestDto
{
    /// <summary>
    /// Blob file expiration
    /// </summary>
    public DateTimeOffset Ex { get; set; }

    /// <summary>
    ///  Bucket ID of blob file
    /// </summary>
    public Guid? BId { get; set; }

    /// <summary>
    /// Path of the blob file
    /// </summary>
    public string BFp { get; set; }

    /// <summary>
    /// Type of access claims
    /// </summary>
    public BlobAccessMode Am { get; set; }

    public Guid? FKey { get; set; }

    public string[] Col { get; set; }
}
