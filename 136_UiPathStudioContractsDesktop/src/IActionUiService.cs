using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Supplies the actions (context menu entries, buttons) offered for an item.
    /// </summary>
    public interface IActionUiService<in T>
    {
        IEnumerable<ActionControlDescription> EnumerateActions(T item);
    }
}
