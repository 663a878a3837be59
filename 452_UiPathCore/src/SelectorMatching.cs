using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Core
{
    /// <summary>
    /// Interface that defines a provider of probabilities for each
    /// <see cref="UiElement"/>-<see cref="SelectorTag"/> pair
    /// </summary>
    public interface ITagProbabilityAssigner
    {
        /// <summary>
        /// Compute the probability values for each view element - tag pair
        /// </summary>
        /// <param name="elements">the elements</param>
        /// <param name="tags">the tags</param>
        /// <returns>probabilities in the the range 0 - 100</returns>
        float[][] ComputeProbabilities(List<UiElement> elements, List<SelectorTag> tags);

        /// <summary>
        /// Attempts to compute the probability values for each view element - tag pair
        /// </summary>
        /// <param name="elements">the elements</param>
        /// <param name="tags">the tags</param>
        /// <param name="probabilities">the probabilities</param>
        /// <returns>true if the provider can compute the scores succesfully, false otherwise</returns>
        bool TryComputeProbabilities(List<UiElement> elements, List<SelectorTag> tags, out float[][] probabilities );
    }

    /// <summary>
    /// Interface that defines a provider of scores for each
    /// <see cref="SelectorAttribute"/> in a <see cref="SelectorTag"/> with respect to
    /// a <see cref="UiElement"/>
    /// </summary>
    public interface IAttributeScoreAssigner
    {
        /// <summary>
        /// Compute the probability values for the selector attributes in each tag with respect
        /// to the view elements.
        /// </summary>
        /// <param name="elements">the elements</param>
        /// <param name="tags">the tags</param>
        /// <returns>the scores</returns>
        float[][][] ComputeScores(IList<UiElement> elements, IList<SelectorTag> tags );

        /// <summary>
        /// Attempts to compute the socres for the selector attributes in each tag with respect
        /// to the view elements.
        /// </summary>
        /// <param name="nodes">the elements</param>
        /// <param name="tags">the tags</param>
        /// <returns>true if the provider computed the scores successfully, false otherwise</returns>
        bool TryComputeScores(IList<UiElement> nodes, IList<SelectorTag> tags, out float[][][] scores );
    }

    /// <summary>
    /// Interface that defines a provider of probabilities for each
    /// <see cref="SelectorAttribute"/> in a <see cref="SelectorTag"/> with respect to
    /// a <see cref="UiElement"/>
    /// </summary>
    public interface IAttributeProbabilityAssigner
    {
        /// <summary>
        /// Compute the probability values for the selector attributes in each tag with respect
        /// to the view elements.
        /// </summary>
        /// <param name="elements">the elements</param>
        /// <param name="tags">the tags</param>
        /// <returns>the scores</returns>
        float[][][] ComputeProbabilities(IList<UiElement> elements, IList<SelectorTag> tags );

        /// <summary>
        /// Attempts to compute the socres for the selector attributes in each tag with respect
        /// to the view elements.
        /// </summary>
        /// <param name="nodes">the elements</param>
        /// <param name="tags">the tags</param>
        /// <returns>true if the provider computed the scores successfully, false otherwise</returns>
        bool TryComputeProbabilities(IList<UiElement> nodes, IList<SelectorTag> tags, out float[][][] probabilities );
    }

    /// <summary>
    /// Interface that defines the evaluation of a selector attribute against an element.
    /// </summary>
    public interface IAttributeScoreEvaluator
    {
        /// <summary>
        /// Compute the score of an attribute with respect to an element
        /// </summary>
        /// <param name="elem">the element</param>
        /// <param name="attribute">the attribute</param>
        /// <returns>the score</returns>
        float Score(UiElement elem, SelectorAttribute attribute);
    }

    /// <summary>
    /// Interface that defines the evaluation of two strings for equality.
    /// </summary>
    public interface IAttributeMatcher
    {
        /// <summary>
        /// Check the two attribute values for equality
        /// </summary>
        /// <param name="attrName">the attribute name</param>
        /// <param name="left">the left string</param>
        /// <param name="right">the right string</param>
        /// <returns>match flags for the match results</returns>
        MatchResult Match(string attrName, string left, string right);
    }

    /// <summary>
    /// Interface that defines a selector must-link refinement algoritm.
    /// </summary>
    public interface ISelectorRepair
    {
        #region Repair based on from->to node

        /// <summary>
        /// Generate a new selector for the tag collection with respect to the nodes forming a specific selector 
        /// sub-tree, starting with "from" node and ending with "to" node.
        /// </summary>
        /// <param name="from">the from node UiPath.Core.Element.Element object (or null if this is a single node match)</param>
        /// <param name="to">the to node UiPath.Core.Element.Element object</param>
        /// <param name="tags">the selector tags</param>
        /// <returns>the hierarchy elements</returns>
        HierarchyElement[] RepairSelector(UiElement from, UiElement to, IList<SelectorTag> tags );

        /// <summary>
        /// Attempts to generate a new selector for the tag collection with respect to the nodes forming 
        /// a specific selector sub-tree, starting with "from" node and ending with "to" node.
        /// </summary>
        /// <param name="from">the from node UiPath.Core.Element.Element object (or null if this is a single node match)</param>
        /// <param name="to">the to node UiPath.Core.Element.Element object</param>
        /// <param name="tags">the selector tags</param>
        /// <returns>true if the provider generated the hierarchy successfully, false otherwise</returns>
        bool TryRepairSelector(UiElement from, UiElement to, IList<SelectorTag> tags, out HierarchyElement[] hierarchy );

        #endregion

        #region Repair based on nodes path

        /// <summary>
        /// Generate a new selector for the tag collection with respect to the collection
        /// of <paramref name="nodes"></paramref> UiPath.Core.Element.Element objects
        /// </summary>
        /// <param name="nodes">the orderde collection of UiPath.Core.Element.Element objects</param>
        /// <param name="tags">the selector tags</param>
        /// <returns>the new hierarchy elements</returns>
        HierarchyElement[] RepairSelector(IList<UiElement> nodes, IList<SelectorTag> tags);


        /// <summary>
        /// Attempts to generate a new selector for the tag collection with respect to the collection
        /// of <paramref name="nodes"></paramref> UiPath.Core.Element.Element objects
        /// </summary>
        /// <param name="nodes">the orderde collection of UiPath.Core.Element.Element objects</param>
        /// <param name="tags">the selector tags</param>
        /// <param name="hierarchy">the selector hierarchy elements</param>
        /// <returns>true if the provider generated the selector repair successfully, false otherwise</returns>
        bool TryRepairSelector(IList<UiElement> nodes, IList<SelectorTag> tags, out HierarchyElement[] hierarchy);

        #endregion

        #region Repair based on hierarchy

        /// <summary>
        /// Generate a new selector for the tag collection with respect to the hierarchy nodes
        /// </summary>
        /// <param name="nodes">the collection of hierarchy elements</param>
        /// <param name="tags">the selector tags</param>
        /// <returns>the new hierarchy elements</returns>
        HierarchyElement[] RepairSelector( HierarchyElement[] nodes, IList<SelectorTag> tags );

        /// <summary>
        /// Attempts to generate a new selector for the tag collection with respect to the hierarchy nodes
        /// </summary>
        /// <param name="nodes">the collection of hierarchy elements</param>
        /// <param name="tags">the selector tags</param>
        /// <returns>true if the provider generated the hierarchy successfully, false otherwise</returns>
        bool TryRepairSelector( HierarchyElement[] nodes, IList<SelectorTag> tags );

        #endregion
    }
}
