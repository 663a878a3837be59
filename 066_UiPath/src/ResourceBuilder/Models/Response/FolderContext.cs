/*
 * Folder info extended with child folder references, which start empty. The name and optional key
 * are passed to the base constructor.
 */
using System.Collections.Generic;
using System;

namespace UiPath.ResourceBuilder.Models.Response;

public class FolderContext : FolderInfo
{
    public List<FolderReference> Children { get; set; } = new List<FolderReference>();

    public FolderContext(string fullyQualifiedName, Guid? folderKey = null) : base(fullyQualifiedName, folderKey)
    {
    }
}
