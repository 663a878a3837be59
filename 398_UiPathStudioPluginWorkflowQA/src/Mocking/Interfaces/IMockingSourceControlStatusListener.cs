using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    /// <summary>
    /// The source control listener that brings the mocks up to date with the workflows that an operation changed.
    /// </summary>
    internal interface IMockingSourceControlStatusListener : ISourceControlStatusListener
    {
    }
}
