/*
 * Turns the per-attribute match probabilities from AttributeProbabilityAssigner into one
 * probability per node and tag. It then normalizes each tag's column so that the values over all
 * nodes sum to 1. The throwing and Try entry points share one implementation that reports failure
 * as a returned exception.
 */
namespace UiPath.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class TagProbabilityAssigner : ITagProbabilityAssigner
    {
        public float[][] ComputeProbabilities(List<UiElement> nodes, List<SelectorTag> tags)
        {
            float[][] ret;
            var exception = ComputeProbabilityMatrixImpl(nodes, tags, out ret);
            if (exception != null)
            {
                throw exception;
            }
            return ret;
        }

        public bool TryComputeProbabilities(List<UiElement> nodes, List<SelectorTag> tags, out float[][] probabilities)
        {
            return ComputeProbabilityMatrixImpl(nodes, tags, out probabilities) == null;
        }

        /// <summary>
        /// Performs the logic of obtaining the matching probabilities of UiElements to SelectorTags.
        /// </summary>
        /// <returns>Each element [i] represents the probabilities for nodes[i] being matches for SelectorTags.</returns>
        internal Exception ComputeProbabilityMatrixImpl(IList<UiElement> nodes, IList<SelectorTag> tags, out float[][] probabilities)
        {
            probabilities = null;
            float[][][] attributeMatchingProbabilities;
            var exception = new AttributeProbabilityAssigner().ComputeProbabilityMatrixImpl(nodes, tags, out attributeMatchingProbabilities);
            if (exception != null)
            {
                return exception;
            }

            int nodeCount = nodes.Count;
            int tagCount = tags.Count;

            // A node-tag score is the product of its attribute probabilities; for example, 0.5 and
            // 0.8 give 0.4. An empty attribute array would make Aggregate throw.
            var probs = attributeMatchingProbabilities.Select(probsForNode => probsForNode.Select(probsForTag => probsForTag.Aggregate((x, y) => x * y)).ToArray()).ToArray();

            //normalize
            for (int i = 0; i < tagCount; ++i)
            {
                float columnSum = 0;
                for (int j = 0; j < nodeCount; ++j)
                {
                    columnSum += probs[j][i];
                }
                // A tag that no node fits has a near-zero column sum, and that fails the whole
                // computation instead of dividing by it. Otherwise each column is scaled to sum to
                // 1; for example, column values 0.1 and 0.3 become 0.25 and 0.75.
                if (Utils.IsApproximatelyEqual(columnSum, 0, 0.000001))
                {
                    return new Exception();
                }
                for (int j = 0; j < nodeCount; ++j)
                {
                    probs[j][i] /= columnSum;
                }
            }

            probabilities = probs;
            return null;
        }
    }
}
