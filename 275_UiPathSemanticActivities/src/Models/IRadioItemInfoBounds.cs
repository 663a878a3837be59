using System.Drawing;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Both areas are nullable, so a radio or a label may have no area.
    /// </summary>
    internal interface IRadioItemInfoBounds
    {
        /// <summary>
        /// The radio node area
        /// </summary>
        Rectangle? RadioDriverArea { get; }

        /// <summary>
        /// The label area
        /// </summary>
        Rectangle? LabelDriverArea { get; }
    }
}
