using System.Collections.Generic;
using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.Contracts.Target
{
    /// <summary>
    /// The element a mobile step acts on: its selectors, the anchors that help find it, the
    /// object-library entry it comes from, and where a tap on it lands.
    /// </summary>
    public interface ITarget : ITargetAnchor
    {
        IEnumerable<ITargetAnchor> Anchors { get; }

        /// <summary>
        /// The object-library entry's reference id; null or empty when the target is not from the library.
        /// </summary>
        string Reference { get; }

        TapOffset TapOffset { get; set; }
    }

    /// <summary>
    /// Selectors of an element: the full selector, and the fuzzy one tried when it finds nothing.
    /// </summary>
    public interface ITargetAnchor
    {
        string FullSelector { get; set; }

        string FuzzySelector { get; set; }
    }
}
