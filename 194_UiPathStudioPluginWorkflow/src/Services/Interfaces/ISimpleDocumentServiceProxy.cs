namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The document service in the designer's domain, as the shell-side proxy calls it: told when
    /// the active document (its workflow id) changes.
    /// </summary>
    public interface ISimpleDocumentServiceProxy
    {
        void RaiseActiveDocumentChanged(string id);
    }
}
