using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The parameter of a command on project tree items: the items it acts on.
    /// </summary>
    public class ProjectItemsCommandArgs
    {
        public IEnumerable<IProjectItem> projectItems;
    }
}
