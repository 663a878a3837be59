/*
 * Attribute for enum fields that links each field to a DetectionTypeSection value, readable
 * through Section.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Attributes;

[AttributeUsage(AttributeTargets.Field)]
internal class DetectionTypeSectionAttribute : Attribute
{
    public DetectionTypeSectionAttribute(DetectionTypeSection section)
    {
        Section = section;
    }

    public DetectionTypeSection Section { get; }
}
