/*
 * Exposes the currently selected changes as an array.
 */
namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IChangesSelection
    {
        IChange[] SelectedChanges { get; }
    }
}
