/*
 * Renders binary trees as text for inspection. Two methods list node values in pre-order or
 * in-order through the WalkTree helpers, and a third draws the tree level by level. Nodes whose
 * Value is null are skipped in the lists and shown as blanks in the drawing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.TorvaVio.BusinessRules.Expressions;

namespace UiPath.TorvaVio.BusinessRules.Trees
{
    public class PrintTree
    {
        /// <summary>
        /// One node's position: its depth and its slot within that depth, numbered as in a full
        /// binary tree.
        /// </summary>
        private class TreeDebug
        {
            public TreeDebug(int level, int index, string value)
            {
                Level = level;
                Index = index;
                Value = value;
            }

            public int Level { get; private set; }
            public int Index { get; private set; }
            public string Value { get; private set; }
        }

        public static string PreOrder<T, U>(IBinaryTree<T, U> tree)
            where T : IBinaryTree<T, U>
            where U : IPrintable
        {
            // Values are joined with no separator, so a "+" node with children "a" and "b" gives
            // "+ab".
            var sb = new StringBuilder();
            tree.PreOrder(t =>
            {
                if (t.Value != null)
                {
                    sb.Append(t.Value.Print());
                }
            });
            return sb.ToString();
        }

        public static string InOrder<T, U>(IBinaryTree<T, U> tree)
            where T : IBinaryTree<T, U>
            where U : IPrintable
        {
            // Each value is preceded by a space, so the same tree gives " a + b".
            var sb = new StringBuilder();
            tree.InOrder(t =>
            {
                if (t.Value != null)
                {
                    sb.Append(" ");
                    sb.Append(t.Value.Print());
                }
            });
            return sb.ToString();
        }

        public static string AsTree<T, U>(IBinaryTree<T, U> tree)
            where T : IBinaryTree<T, U>
            where U : IPrintable
        {
            var levels = new List<List<TreeDebug>>();

            // A left child takes slot 2i and a right child slot 2i+1 at the next level, so slots
            // match a full tree even where nodes are absent.
            void BuildLevels(IBinaryTree<T, U> e, int level, int index)
            {
                if (e == null)
                {
                    return;
                }

                if (levels.Count <= level)
                {
                    levels.Add(new List<TreeDebug>());
                }

                levels[level].Add(new TreeDebug(level, index, e.Value?.Print()));
                BuildLevels(e.Left, level + 1, 2 * index);
                BuildLevels(e.Right, level + 1, 2 * index + 1);
            }

            BuildLevels(tree, 0, 0);

            // Spacing is sized for a full tree of this height: pow is twice the slot count of the
            // deepest level, and each level's gap is pow divided by that level's node count.
            var maxLevel = levels.Count - 1;
            var pow = TreeMath.Pow2(maxLevel + 1);

            var sb = new StringBuilder();

            for (int l = 0; l <= maxLevel; l++)
            {
                var levelNodes = levels[l];
                var nodeCount = TreeMath.Pow2(l);
                var distance = pow / nodeCount;
                // Example: root a with children b and c gives pow 4. Level 0 indents one space and
                // prints " a"; level 1 prints "b c" with a one-space gap. Each value counts as one
                // column, so a longer value shifts the rest of its row right.
                var distanceFromLeft = TreeMath.Pow2(maxLevel - l) - 1;
                if (distanceFromLeft > 0)
                {
                    sb.Append(new string(' ', distanceFromLeft));
                }

                // Every slot is visited, and a slot with no node or an empty value prints one
                // space to hold its column.
                for (int i = 0; i < nodeCount; i++)
                {
                    if (i != 0)
                    {
                        sb.Append(new string(' ', distance - 1));
                    }

                    var nodeValue = levelNodes.FirstOrDefault(a => a.Index == i);
                    if (string.IsNullOrEmpty(nodeValue?.Value))
                    {
                        sb.Append(" ");
                    }
                    else
                    {
                        sb.Append(nodeValue.Value);
                    }
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
