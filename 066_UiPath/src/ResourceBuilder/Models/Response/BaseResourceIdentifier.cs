/*
 * Identifies a resource by Kind and Key, both marked required for validation, plus an unrequired
 * Type.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Response;

public class BaseResourceIdentifier
{
    [Required]
    public string Kind { get; set; }
    [Required]
    public string Key { get; set; }
    public string Type { get; set; }
}
