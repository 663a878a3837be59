using System.Collections.Generic;
using System.Linq;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.Platform.ObjectLibrary;

namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// A target element as a step keeps it: selectors, anchors, and the object-library entry it comes
    /// from; kept in the library as mobile target content.
    /// </summary>
    public class BaseTarget : IObjectReference, IBaseTarget
    {
        public static ObjectSerializationInfo SerializationInfo { get; } = new ObjectSerializationInfo("MobileTarget");

        public string FullSelector { get; set; }

        public string FuzzySelector { get; set; }

        public List<TargetAnchor> Anchors { get; set; }

        public string Reference { get; set; }

        public virtual ObjectSerializationInfo GetSerializationInfo() => SerializationInfo;

        /// <summary>
        /// Whether the target describes an element: a selector, or an anchor with one.
        /// </summary>
        public bool HasContent() =>
            !string.IsNullOrEmpty(FullSelector) || !string.IsNullOrEmpty(FuzzySelector) ||
            (Anchors?.Any(anchor => !string.IsNullOrEmpty(anchor.FullSelector) || !string.IsNullOrEmpty(anchor.FuzzySelector)) ?? false);
    }

    /// <summary>
    /// The target of a step that taps: a target with the offset of the tap from the element.
    /// </summary>
    public class Target : BaseTarget, ITarget
    {
        IEnumerable<ITargetAnchor> ITarget.Anchors => Anchors;

        public TapOffset TapOffset { get; set; }
    }

    public class TargetAnchor : ITargetAnchor
    {
        public string FullSelector { get; set; }

        public string FuzzySelector { get; set; }
    }

    /// <summary>
    /// Where a tap lands: a point of the element's box, moved by the offsets in pixels.
    /// </summary>
    public class TapOffset
    {
        public TapPosition Position { get; set; }

        public int OffsetX { get; set; }

        public int OffsetY { get; set; }
    }

    public enum TapPosition
    {
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
