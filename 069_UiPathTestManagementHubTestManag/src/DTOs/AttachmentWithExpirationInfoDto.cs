/*
 * Describes a downloadable attachment with an optional expiry time. Strings default to empty and
 * size to zero, so a freshly created instance has no null strings.
 */
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

/// <summary>
/// attachment DTO with expiration timestamp
/// </summary>
public class AttachmentWithExpirationInfoDto
{
    /// <summary>
    /// Null when no expiration is set.
    /// </summary>
    public DateTime? ExpirationTimestamp { get; set; }
    public long FileSize { get; set; } = 0;
    public string DownloadUrl { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
}
