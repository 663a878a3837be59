/*
 * String names for PowerPoint object kinds and for categories of shapes, used as metadata values.
 */
namespace UiPath.Presentations.Activities;

internal static class PowerPointMetadataInfoConstants
{
    /// <summary>
    /// Each value is spelled exactly like its constant name.
    /// </summary>
    public const string LayoutType = "LayoutType";
    public const string SlideMasterType = "SlideMasterType";
    public const string SlideType = "SlideType";
    public const string PresentationType = "PresentationType";

    /// <summary>
    /// Shape categories run from text-supporting or media-supporting shapes to any shape, with or
    /// without tables.
    /// </summary>
    public const string TextSupportingShape = "TextSupportingShape";
    public const string MediaSupportingShape = "MediaSupportingShape";
    public const string AnyShapeObject = "AnyShapeObject";
    public const string AnyShapeObjectAndTables = "AnyShapeObjectAndTables";
}
