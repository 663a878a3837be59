/*
 * References a resource by kind and key, with an optional type and folder. An empty Type reads
 * back as null, so callers need only a null check.
 */
using System.ComponentModel.DataAnnotations;
using System;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models.Request;

public class ResourceReferenceModel
{
    public required string Kind { get; set; }

    private string _type;
    public string Type
    {
        get { return !string.IsNullOrEmpty(_type) ? _type : null; }
        set { _type = value; }
    }

    public required string Key { get; set; }

    public FolderInfo? Folder { get; set; }
}
