namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// A toolbox model that tells whether another model stands at the same place in the tree (the
    /// same activity can be listed under Favorites, Recents and its category).
    /// </summary>
    internal interface IPathEquals
    {
        bool PathEquals(object other);
    }
}
