using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core
{
    /// <summary>
    /// The outcome of matching two attribute values: the two values and what they have in
    /// common, with "*" standing for the part where they differ.
    /// </summary>
    public class MatchResult
    {
        public string Arg1 { get; private set; }
        public string Arg2 { get; private set; }
        public string CommonValue { get; private set; }

        public MatchResult(string arg1, string arg2, string commonValue)
        {
            Arg1 = arg1;
            Arg2 = arg2;
            CommonValue = commonValue;
        }
    }

    /// <summary>
    /// Keeps the common prefix and suffix of the two values and puts "*" between them: "Save
    /// file.txt" and "Save data.txt" give "Save *.txt"; equal values are kept whole, and values
    /// with nothing in common give "*".
    /// </summary>
    public class PrefixAndSufixMatcher : IAttributeMatcher
    {
        public MatchResult Match(string attrName, string left, string right)
        {
            left = left ?? string.Empty;
            right = right ?? string.Empty;
            if (left == right)
            {
                return new MatchResult(left, right, left);
            }

            int prefix = 0;
            while (prefix < left.Length && prefix < right.Length && left[prefix] == right[prefix])
            {
                prefix++;
            }
            int suffix = 0;
            while (suffix < left.Length - prefix && suffix < right.Length - prefix
                && left[left.Length - 1 - suffix] == right[right.Length - 1 - suffix])
            {
                suffix++;
            }
            return new MatchResult(left, right, left.Substring(0, prefix) + "*" + left.Substring(left.Length - suffix));
        }
    }

    /// <summary>
    /// Matches "tag" and "role" all or nothing, since a part of them says nothing; every other
    /// attribute goes to the default matcher.
    /// </summary>
    public class SemanticallyAwareAttributeMatcher : IAttributeMatcher
    {
        static readonly HashSet<string> s_specialAttributes = new HashSet<string> { "tag", "role" };

        public IAttributeMatcher DefaultMatcher { get; private set; }

        public SemanticallyAwareAttributeMatcher(IAttributeMatcher defaultMatcher)
        {
            DefaultMatcher = defaultMatcher;
        }

        public MatchResult Match(string attrName, string left, string right)
        {
            if (!s_specialAttributes.Contains(attrName))
            {
                return DefaultMatcher.Match(attrName, left, right);
            }
            return new MatchResult(left, right, left == right ? left : "*");
        }
    }

    /// <summary>
    /// Scores each attribute of each tag against each element, by how much of the attribute's
    /// value the element keeps (tag and role all or nothing).
    /// </summary>
    internal class AttributeProbabilityAssigner : IAttributeProbabilityAssigner
    {
        readonly IAttributeScoreEvaluator _evaluator = new SemanticallyAwareScoreEvaluator(
            new AdjustmentCostBasedEvaluator(new SemanticallyAwareAttributeMatcher(new PrefixAndSufixMatcher())));

        public float[][][] ComputeProbabilities(IList<UiElement> elements, IList<SelectorTag> tags)
        {
            float[][][] probabilities;
            var exception = ComputeProbabilityMatrixImpl(elements, tags, out probabilities);
            if (exception != null)
            {
                throw exception;
            }
            return probabilities;
        }

        public bool TryComputeProbabilities(IList<UiElement> nodes, IList<SelectorTag> tags, out float[][][] probabilities)
        {
            return ComputeProbabilityMatrixImpl(nodes, tags, out probabilities) == null;
        }

        /// <summary>
        /// [node][tag][attribute] scores from 0 to 1; an element without the attribute scores 0,
        /// and a tag without attributes scores 1 for every element.
        /// </summary>
        internal Exception ComputeProbabilityMatrixImpl(IList<UiElement> nodes, IList<SelectorTag> tags, out float[][][] probabilities)
        {
            probabilities = null;
            if (nodes == null || tags == null)
            {
                return new ArgumentNullException(nodes == null ? "nodes" : "tags");
            }

            probabilities = nodes.Select(node => tags.Select(tag =>
            {
                var attributes = tag.GetAttributes();
                if (attributes.Length == 0)
                {
                    return new[] { 1f };
                }
                return attributes.Select(attribute =>
                {
                    try
                    {
                        return _evaluator.Score(node, attribute);
                    }
                    catch (Exception)
                    {
                        return 0f;
                    }
                }).ToArray();
            }).ToArray()).ToArray();
            return null;
        }
    }

    public static class Utils
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>True for no sequence or an empty one.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        public static bool IsApproximatelyEqual(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) <= epsilon;
        }
    }
}
