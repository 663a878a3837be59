using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Vision;

namespace UiPath.Core
{
    /// <summary>
    /// Assigns selector tags to a chain of element nodes in order, so that tag order follows node
    /// order and each node gets at most one tag.
    /// </summary>
    internal class TagToNodeCorrespondenceBuilder
    {
        internal Exception BuildCorespondenceImplementation(
            IList<HierarchyElement> hierarchy,
            IList<SelectorTag> tags)
        {
            // first, build a list with the UIElement from the HierarchyElement
            // we only need UIElements to perform these calculation, since we'will deduct the tag from them in the end
            List<UiElement> uiElements = hierarchy.Select(h => h.Element).ToList();

            float[][] probabilities;
            // Any failure from the probability step is returned, not thrown, so both the Try and
            // the throwing wrappers can share this path.
            var exception = new TagProbabilityAssigner().ComputeProbabilityMatrixImpl(uiElements, tags, out probabilities);
            if (exception != null)
                return exception;

            // The probability matrix has one row per node and one column per tag.
            int rowCount = uiElements.Count;
            int colCount = tags.Count;
            // SPECIAL CASE, ONLY ONE TAG
            if (colCount == 1)
            {
                // With one tag the answer is the single most probable node. A tie keeps the
                // earliest node because only a strictly greater value replaces it.
                float max = probabilities[0][0];
                int argmax = 0;
                for (int i = 1; i < rowCount; ++i)
                {
                    if (probabilities[i][0] > max)
                    {
                        max = probabilities[i][0];
                        argmax = i;
                    }
                }

                hierarchy[argmax].Tag = tags[0];
                return null;
            }

            // Now solving a CRF using backward chaining dynamic programming algorithm.
            // The two dimensional matrix F(i, j) for all i, j combination will memorize the best solution for the
            // subchains starting from i and j. 
            // Also, a second array Forj[i][j] will hold the best solution from i or from j (we cannot use both).
            float[,] F = new float[rowCount, colCount];
            // Forj[i, j] true means tag j goes on node i. False means node i is skipped and tag j
            // moves on to a later node.
            bool[,] Forj = new bool[rowCount, colCount];
            // row major

            int rowindex = 0;
            int colindex = 0;
            // begin with the last column
            rowindex = rowCount - 1;
            for (; rowindex >= 0; --rowindex)
            {
                // The last tag on its own scores just its own probability at each node, so it is
                // always taken where the walk reaches it.
                F[rowindex, colCount - 1] = probabilities[rowindex][colCount - 1];
                Forj[rowindex, colCount - 1] = true;
            }

            // The last row takes no recurrence. For tag columns before the last, it stays zero and
            // false, so a walk that gets there with tags left ends without assigning them.
            rowindex = rowCount - 2;
            for (; rowindex >= 0; --rowindex)
            {
                colindex = colCount - 2;
                for (; colindex >= 0; --colindex)
                {
                    // Taking node i for tag j multiplies in the best score of the rest of the
                    // chain from i+1, j+1. Skipping node i keeps the score from i+1, j. For
                    // example, 0.9 * 0.5 = 0.45 loses to a skip score of 0.6.
                    float a = probabilities[rowindex][colindex] * F[rowindex + 1, colindex + 1];
                    float b = F[rowindex + 1, colindex];
                    // Only a strictly larger product takes the node, so a tie prefers skipping it.
                    if (a > b)
                    {
                        F[rowindex, colindex] = a;
                        Forj[rowindex, colindex] = true;
                    }
                    else
                    {
                        F[rowindex, colindex] = b;
                        Forj[rowindex, colindex] = false;
                    }
                }
            }

            // now perform the traceback
            rowindex = 0;
            colindex = 0;
            // The walk stops when nodes or tags run out. Tags not yet placed when the rows end
            // stay unassigned.
            while (rowindex < rowCount && colindex < colCount)
            {
                if (Forj[rowindex, colindex])
                {
                    // We allow unused nodes since probably there will be nodes meant to hold 
                    // subelements and that will not have any data attrib set
                    hierarchy[rowindex].Tag = tags[colindex];
                    ++rowindex;
                    ++colindex;
                }
                else
                {
                    ++rowindex;
                }
            }

            return null;
        }

        public bool TryBuildCorespondance(
            IList<HierarchyElement> hierarchy,
            IList<SelectorTag> tags
        )
        {
            // Nodes already tagged keep their Tag even when this returns false after a partial
            // run, because assignment happens in place.
            return BuildCorespondenceImplementation(hierarchy, tags) == null;
        }

        public IList<HierarchyElement> BuildCorespondance(
            IList<HierarchyElement> hierarchy,
            IList<SelectorTag> tags
        )
        {
            var exception = BuildCorespondenceImplementation(hierarchy, tags);
            if (exception != null)
                throw exception;
            return hierarchy;
        }
    }
}
