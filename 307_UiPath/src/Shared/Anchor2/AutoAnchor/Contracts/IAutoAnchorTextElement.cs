/*
 * An auto anchor element that also carries its text.
 */
namespace UiPath.Shared.Anchor2.AutoAnchor.Contracts
{
    public interface IAutoAnchorTextElement : IAutoAnchorElement
    {
        string Text { get; }
    }
}
