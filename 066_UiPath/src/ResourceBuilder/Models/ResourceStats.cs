/*
 * Counts resources of one kind for a named service, with every field marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models;

public class ResourceStats
{
    [Required]
    public int Count { get; set; }

    [Required]
    public string Kind { get; set; }

    [Required]
    public string ServiceName { get; set; }
}
