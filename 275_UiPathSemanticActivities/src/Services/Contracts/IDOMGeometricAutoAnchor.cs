/*
 * Assigns geometric auto anchors over a whole tree, or returns one node's anchor.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMGeometricAutoAnchor
    {
        void SetAutoAnchors(DOMTree tree);

        DOMTreeNode GetAutoAnchor(DOMTreeNode node);
    }
}
