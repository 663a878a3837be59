/*
 * Identifies a project by name, type, optional subtype and key. Every member except SubType must
 * be set when the object is created.
 */
using System;

namespace UiPath.ResourceBuilder.Models.Request;

public class ProjectDetails
{
    public required string Name { get; set; }
    public required string Type { get; set; }
    public string? SubType { get; set; }

    public required Guid ProjectKey { get; set; }
}
