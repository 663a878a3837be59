/*
 * Anchor info is target info plus whether the anchor is required or optional.
 */
namespace UiPath.Shared.Anchor2
{
    internal interface IAnchorInfo : ITargetInfo
    {
        AnchorType Type { get; }
    }
}
