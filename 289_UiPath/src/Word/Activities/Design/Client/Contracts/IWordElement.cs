namespace UiPath.Word.Activities.Design.Client.Contracts
{
    /// <summary>
    /// A piece of a Word selection: a text (<see cref="IWordTextElement"/>) or a table (<see cref="IWordTableElement"/>).
    /// </summary>
    public interface IWordElement
    {
    }
}
