using System.Drawing;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Finds the anchor of a radio group below a parent node, within the area that the radios take
    /// up.
    /// </summary>
    internal interface IDOMGroupAutoAnchor
    {
        /// <summary>
        /// Gets the radio group anchor node
        /// </summary>
        DOMRawUiNodeElement GetGroupAutoAnchor(DOMTreeNode parent, Rectangle radiosArea);
    }
}
