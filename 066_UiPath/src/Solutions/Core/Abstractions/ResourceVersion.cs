/*
 * Describes a version entry. The text of Uri before its first slash is read as a service name by
 * ResourceMetadataVersion.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.Solutions.Core.Abstractions;

public class ResourceVersion
{
    [Required]
    public string Uri { get; set; }

    [Required]
    public string Info { get; set; }

    [Required]
    public bool IsCurrent { get; set; }
}
