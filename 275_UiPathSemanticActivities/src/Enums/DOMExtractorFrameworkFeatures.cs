using System;

namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// None is 1, not 0, so a value of 0 is not None; test for None with a bit check, never by
/// comparing to zero.
/// </summary>
[Flags]
internal enum DOMExtractorFrameworkFeatures : uint
{
    None = 1 << 0,
    Controls = 1 << 1,
    Anchors = 1 << 2,
    Tables = 1 << 3,
    /// <summary>
    /// Combined value of Controls and Anchors, which is 6.
    /// </summary>
    ControlsAndAnchors = Controls | Anchors,
    /// <summary>The features of a page with no framework handler: none of its own.</summary>
    Default = None
}
