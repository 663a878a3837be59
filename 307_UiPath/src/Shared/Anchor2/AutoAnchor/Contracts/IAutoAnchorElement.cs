/*
 * An element that has a rectangular region and an element type.
 */
using System.Drawing;

namespace UiPath.Shared.Anchor2.AutoAnchor.Contracts
{
    public interface IAutoAnchorElement
    {
        Rectangle Region { get; }
        AutoAnchorElementType ElementType { get; }
    }
}
