namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// What the project process hands to the shell for a UI element that it marshalled across the
    /// add-in boundary (IAddInProjectService.Marshal); the shell rebuilds a host from it
    /// (IAddInShellService.Unmarshal). The add-in framework that loads the plug-in fills it.
    /// </summary>
    public sealed class UiElementMarshalToken
    {
    }
}
