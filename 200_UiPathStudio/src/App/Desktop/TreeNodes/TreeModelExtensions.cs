using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.TreeNodes
{
    public static class TreeModelExtensions
    {
        /// <summary>The item itself, then all the items below it, depth first.</summary>
        public static IEnumerable<IProjectItem> EnumerateTreeModelItems(this IProjectItem item)
        {
            if (item == null)
            {
                yield break;
            }

            var pending = new Stack<IProjectItem>();
            pending.Push(item);
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                yield return current;
                foreach (var child in (current.Children ?? (IEnumerable<IProjectItem>)new IProjectItem[0]).Reverse())
                {
                    pending.Push(child);
                }
            }
        }
    }
}
