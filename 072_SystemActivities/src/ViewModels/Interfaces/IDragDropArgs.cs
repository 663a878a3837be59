/*
 * Drag-drop data lookup by format: check for presence, or fetch the data.
 */
namespace System.Activities.ViewModels.Interfaces;

public interface IDragDropArgs
{
    bool GetDataPresent(string format);
    object GetData(string format);
}
