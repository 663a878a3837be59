/*
 * Lists resource kinds and types to exclude; it holds only "webapp".
 */
namespace UiPath.ResourceBuilder.Models;

public static class ResourceExclusionRules
{
    public static readonly IList<string> ExcludedKindsAndTypes =
    [
        "webapp",
    ];
}
