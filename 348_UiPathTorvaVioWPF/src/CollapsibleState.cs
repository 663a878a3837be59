/*
 * Holds a collapsed flag per string key; the map starts empty and is never replaced.
 */
using System.Collections.Generic;

namespace UiPath.TorvaVio.WPF
{
    internal class CollapsibleState
    {
        public Dictionary<string, bool> IsCollapsedMap { get; }

        public CollapsibleState()
        {
            IsCollapsedMap = new Dictionary<string, bool>();
        }
    }
}
