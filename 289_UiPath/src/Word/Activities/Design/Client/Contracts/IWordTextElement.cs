/*
 * A selection element that carries plain text content.
 */
namespace UiPath.Word.Activities.Design.Client.Contracts
{
    public interface IWordTextElement : IWordElement
    {
        string Text { get; }
    }
}
