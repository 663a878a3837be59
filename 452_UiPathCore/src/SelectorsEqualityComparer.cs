using System.Collections.Generic;

namespace UiPath.Core
{
    //Class used to optimize comparisons on selectors inside a dictionary
    internal class SelectorsEqualityComparer : IEqualityComparer<Selector>
    {
        /// <summary>
        /// Equality is by tag content, so separate instances that are equal map to the same
        /// dictionary entry.
        /// </summary>
        public bool Equals(Selector x, Selector y)
        {
            return x.IsEqual(y);
        }

        public int GetHashCode(Selector obj)
        {
            //this is a costy operation and it is rarely used
            return obj.ToString().GetHashCode();
        }
    }
}
