/*
 * Event data carrying a live selection. The shared Empty instance carries null data.
 */
namespace UiPath.ClipboardAI.Models;

internal class LiveSelectionUpdateArgs : EventArgs
{
    public static readonly LiveSelectionUpdateArgs Empty = new(null);

    public LiveSelectionUpdateArgs(ILiveSelectionData data)
    {
        Data = data;
    }

    public ILiveSelectionData Data { get; }
}
