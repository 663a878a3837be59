/*
 * Walks a workflow's activity tree once and groups every saved-for-later reference by name. For
 * each occurrence it records the activity's display name and a visit counter. Out and InOut
 * arguments count as creators, while In arguments and Switch case expressions count as consumers,
 * and any other direction is ignored. All state lives in instance fields that are never reset, so
 * a second call does not revisit nodes already in the visited set and returns the accumulated
 * dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Activities.System.Design.Rules.Helpers
{
    internal class SavedForLaterInfo
    {
        public string SavedForLaterName;
        public IList<SavedForLaterOccurrence> CreatorsInfo = new List<SavedForLaterOccurrence>();
        public IList<SavedForLaterOccurrence> ConsumersInfo = new List<SavedForLaterOccurrence>();

        public SavedForLaterInfo(string savedName)
        {
            SavedForLaterName = savedName;
        }

        /// <summary>
        /// This is the creator with the lowest TraversalIndex, or null if there is none; OrderBy is
        /// stable, so ties keep insertion order. An entry built by the parser replaces only one of
        /// its two lists, and the other keeps its empty default.
        /// </summary>
        public SavedForLaterOccurrence FirstInitialization => CreatorsInfo?.OrderBy(x => x.TraversalIndex)
            .FirstOrDefault();

        public SavedForLaterOccurrence FirstUsage => ConsumersInfo.OrderBy(x => x.TraversalIndex).FirstOrDefault();
    }

    internal class SavedForLaterOccurrence
    {
        public string ActivityName;
        /// <summary>
        /// This is the value of _currentVisitedNode when the activity was visited. Every expression
        /// of the same activity shares this index.
        /// </summary>
        public int TraversalIndex;
    }

    internal class SavedForLaterTreeParser
    {
        private readonly IDictionary<string, SavedForLaterInfo> _savedForLaterValues =
            new Dictionary<string, SavedForLaterInfo>();

        /// <summary>
        /// Prevents handling the same model object twice if it is reachable by more than one path,
        /// comparing by the model type's equality.
        /// </summary>
        private readonly HashSet<IActivityModel> _visitedNodes = new HashSet<IActivityModel>();
        private int _currentVisitedNode = 0;

        public IEnumerable<SavedForLaterInfo> GetSavedForLaterInfo(IWorkflowModel workflowModel)
        {
            VisitActivity(workflowModel.Root);
            return _savedForLaterValues.Values;
        }

        private void VisitActivity(IActivityModel currentNode)
        {
            if (currentNode == null || _visitedNodes.Contains(currentNode))
            {
                return;
            }

            _visitedNodes.Add(currentNode);
            // The counter is incremented before any handling, so numbering follows depth-first
            // preorder. For example, the root is 1, its first child 2, that child's child 3, and
            // the root's second child 4.
            _currentVisitedNode++;

            // Switch cases are handled first, then arguments, then children. A node's own
            // references therefore get a lower index than any of its descendants'.
            HandleCurrentNode(currentNode);
            HandleArguments(currentNode);
            HandleChildren(currentNode);
        }

        private void HandleCurrentNode(IInspectionObject currentNode)
        {
            // Case expressions carry no direction, so they are always treated as reads (In).
            if (currentNode is ISwitchModel switchModel && switchModel.Cases != null)
            {
                foreach (var caseModel in switchModel.Cases)
                {
                    HandleExpression(currentNode.DisplayName, caseModel.CaseExpression, ArgumentDirection.In);
                }
            }
        }

        private void HandleChildren(IActivityModel currentNode)
        {
            if (currentNode?.Children == null)
            {
                return;
            }

            foreach (var child in currentNode.Children)
            {
                VisitActivity(child);
            }
        }

        private void HandleArguments(IActivityModel currentActivity)
        {
            if (currentActivity?.Arguments == null)
            {
                return;
            }

            foreach (var argumentModel in currentActivity.Arguments)
            {
                HandleExpression(currentActivity.DisplayName, argumentModel.DefinedExpression, argumentModel.Direction);
            }
        }

        private void HandleExpression(string activityDisplayName, string expression, ArgumentDirection direction)
        {
            var savedValues =
                ExpressionHelper.GetReferencedSavedForLaterValues(expression).ToList();
            if (!savedValues.Any())
            {
                return;
            }

            foreach (var savedValue in savedValues)
            {
                HandleSavedValue(activityDisplayName, direction, savedValue);
            }
        }

        /// <summary>
        /// InOut is recorded only as a creator, not also as a consumer. Any other direction value
        /// falls through the switch and records nothing.
        /// </summary>
        private void HandleSavedValue(string activityName, ArgumentDirection argumentDirection, string savedValue)
        {
            switch (argumentDirection)
            {
                case ArgumentDirection.In:
                    HandleInArgument(activityName, savedValue);
                    break;
                case ArgumentDirection.Out:
                    HandleOutArgument(activityName, savedValue);
                    break;
                case ArgumentDirection.InOut:
                    HandleOutArgument(activityName, savedValue);
                    break;
            }
        }

        private void HandleOutArgument(string activityName, string savedValue)
        {
            var occurenceInfo = new SavedForLaterOccurrence
            {
                ActivityName = activityName, TraversalIndex = _currentVisitedNode
            };

            // Example: if "Customer" is first seen as In at index 2, its entry is created with one
            // consumer and no creators. An Out at index 5 then appends a creator, so FirstUsage
            // has index 2 and FirstInitialization has index 5.
            if (_savedForLaterValues.ContainsKey(savedValue))
            {
                _savedForLaterValues[savedValue].CreatorsInfo.Add(occurenceInfo);
            }
            else
            {
                _savedForLaterValues[savedValue] = new SavedForLaterInfo(savedValue)
                {
                    CreatorsInfo = new List<SavedForLaterOccurrence> {occurenceInfo}
                };
            }
        }

        private void HandleInArgument(string activityName, string savedValue)
        {
            var occurenceInfo = new SavedForLaterOccurrence
            {
                ActivityName = activityName, TraversalIndex = _currentVisitedNode
            };

            if (_savedForLaterValues.ContainsKey(savedValue))
            {
                _savedForLaterValues[savedValue].ConsumersInfo.Add(occurenceInfo);
            }
            else
            {
                _savedForLaterValues[savedValue] = new SavedForLaterInfo(savedValue)
                {
                    ConsumersInfo = new List<SavedForLaterOccurrence> {occurenceInfo}
                };
            }
        }
    }
}
