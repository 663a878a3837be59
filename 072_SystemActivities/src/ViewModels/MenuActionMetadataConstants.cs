/*
 * Metadata keys for menu action icons: an SVG icon and a material icon name.
 */
namespace System.Activities.ViewModels;

public static class MenuActionMetadataConstants
{
    public const string SvgIcon = "svgIcon";
    public const string MaterialIconName = "materialIconName";
}
