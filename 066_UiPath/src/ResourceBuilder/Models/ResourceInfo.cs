/*
 * Describes a resource with data-annotation required fields and turns its kind, type and API
 * version into a ResourceIdentifier.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models;

public class ResourceInfo
{
    private string _kind;
    private string _type;

    [Required]
    public string Key { get; set; }

    [Required]
    public string Name { get; set; }

    [Required]
    public string Description { get; set; }

    [Required]
    public string Kind
    {
        get => _kind;
        // Every assigned kind goes through ToLowerFirstChar.
        set => _kind = value.ToLowerFirstChar();
    }

    public string Type
    {
        get => _type;
        // Unlike Kind, a null Type is stored as null without calling ToLowerFirstChar.
        set => _type = value?.ToLowerFirstChar();
    }

    [Required]
    public string ApiVersion { get; set; }

    public ResourceIdentifier ToResourceIdentifier()
    {
        return new(Kind, Type, ApiVersion);
    }
}
