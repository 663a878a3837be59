using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// based on the associated order number and then the name, the items can be ordered within parent
    /// </summary>
    public class DefaultProjectItemComparer : IComparer<IProjectItem>
    {
        public static DefaultProjectItemComparer Instance { get; } = new DefaultProjectItemComparer();

        private DefaultProjectItemComparer()
        {
        }

        public int Compare(IProjectItem x, IProjectItem y)
        {
            int cp = x.OrderNumber.CompareTo(y.OrderNumber);
            if (cp == 0)
            {
                return string.Compare(x?.Name ?? string.Empty, y?.Name ?? string.Empty, System.StringComparison.CurrentCultureIgnoreCase);
            }
            return cp;
        }
    }
}
