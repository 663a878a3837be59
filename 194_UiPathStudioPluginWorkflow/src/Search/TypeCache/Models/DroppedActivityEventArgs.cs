namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

/// <summary>
/// An activity dropped on or requested for a designer: by its class name, or by its type id when
/// its type is not loaded.
/// </summary>
public class DroppedActivityEventArgs : EventArgs
{
    public DroppedActivityEventArgs(string className, string typeId = null)
    {
        ClassName = className;
        TypeId = typeId;
    }

    public string ClassName { get; set; }

    public string TypeId { get; set; }
}
