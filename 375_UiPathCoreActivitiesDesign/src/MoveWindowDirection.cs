/*
 * Names the directions a window move may take, including none.
 */
namespace UiPath.Core.Activities.Design
{
    using System.Windows;

    public enum MoveWindowDirection
    {
        Left,
        Top,
        LeftTop,
        No
    }
}
