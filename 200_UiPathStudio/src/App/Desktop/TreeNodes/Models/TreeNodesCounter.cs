using System;

namespace UiPath.Studio.App.Desktop.TreeNodes.Models
{
    /// <summary>Counts the nodes that a tree walk makes, up to a limit.</summary>
    public class TreeNodesCounter
    {
        public TreeNodesCounter(int maxValue)
        {
            MaxValue = maxValue;
        }

        public int MaxValue { get; }

        public int Count { get; private set; }

        /// <summary>Counts one node; false (and no count) once the limit is reached.</summary>
        public bool TryIncrement()
        {
            if (Count >= MaxValue)
            {
                return false;
            }

            Count++;
            return true;
        }
    }

    /// <summary>A tree walk met more nodes than its counter allows.</summary>
    public class TreeNodesCounterExceededException : Exception
    {
        public TreeNodesCounterExceededException(int maxValue)
            : base($"The tree has more than {maxValue} nodes.")
        {
            MaxValue = maxValue;
        }

        public int MaxValue { get; }
    }
}
