/*
 * Folder identified by key and fully qualified name, both required when created.
 */
using UiPath.Solutions.Core.Abstractions;
using System;

namespace UiPath.ResourceBuilder.Models.Response;


public class FolderReference
{
    public required Guid Key { get; set; }

    public required string FullyQualifiedName { get; set; }
}
