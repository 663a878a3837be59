/*
 * Response holding one optional resource key string.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Response;

public class ProjectResourceKey
{
    public string? ResourceKey { get; set; }
}
