/*
 * Holds the service name and its one versioned identifier, formed as the service followed by /v1.
 */
namespace UiPath.Solutions.Application.Common.Models;

public static class ApiVersions
{
    public const string Service = "solutions.uipath.com";
    public const string V1 = $"{Service}/v1";

    public static readonly IEnumerable<string> All = [V1];
}
