namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The snippets panel (the shell implements it).</summary>
    public interface ISnippetsUIService
    {
        /// <summary>Brings the snippets panel forward.</summary>
        void Focus();
    }
}
