namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>A group that a plug-in adds to a ribbon tab; its controls name its key as their group.</summary>
    public class GroupDescription : ControlDescription
    {
    }

    /// <summary>A ribbon control that opens a menu; the menu's items name its key as their parent.</summary>
    public class MenuDescription : ControlDescription
    {
    }

    /// <summary>Where a new ribbon group goes, next to the group that it is placed by.</summary>
    public enum InsertPostion
    {
        Before,
        After
    }
}
