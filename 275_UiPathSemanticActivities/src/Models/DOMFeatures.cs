using System;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Features on a DOM node
    /// </summary>
    [Flags]
    internal enum DOMFeatures
    {      
        /// <summary>
        /// Zero means no feature; being a flags enum, the other values are single bits that may be
        /// combined.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// UI element can be checked (checkbox)
        /// </summary>
        Checkable = 0x01,

        /// <summary>
        /// UI element can be extended (collapse/extended)
        /// </summary>
        Expandable = 0x02,

        /// <summary>
        /// UI element has other UI extra information
        /// </summary>
        HasPopup = 0x04,

        /// <summary>
        /// UI element can be focused (tab stop)
        /// </summary>
        Focusable = 0x08
    }
}
