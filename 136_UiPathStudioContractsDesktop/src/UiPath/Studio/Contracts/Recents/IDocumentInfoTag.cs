namespace UiPath.Studio.Contracts.Recents
{
    /// <summary>
    /// Marks what kind of document a recent entry stands for (a project, a solution, ...).
    /// </summary>
    public interface IDocumentInfoTag
    {
        string DocumentType { get; }
    }
}
