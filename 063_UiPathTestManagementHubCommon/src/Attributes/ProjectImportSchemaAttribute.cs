/*
 * Names the folder and file of a class's project-import schema; at most one per class, values kept
 * as given.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ProjectImportSchemaAttribute : Attribute
{
    public ProjectImportSchemaAttribute(string folder, string fileName)
    {
        this.Folder = folder;
        this.FileName = fileName;
    }

    public string FileName { get; }

    public string Folder { get; }
}
