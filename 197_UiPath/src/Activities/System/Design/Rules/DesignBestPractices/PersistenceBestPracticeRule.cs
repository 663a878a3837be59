/*
 * An analyzer rule that warns when an activity marked with PersistentActivityAttribute sits under
 * a ForEach. Inspect walks the whole activity tree from the root, and at every ForEach<T> node it
 * searches that node's first child subtree for persistent activities. Each match adds one message.
 * Any message turns the result into an error that carries the rule's error level and
 * recommendation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Persistence;
using UiPath.Activities.System.Design.Properties;
using UiPath.Core.Activities;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Activities.System.Design.Rules.DesignBestPractices
{
    internal static class PersistenceBestPracticeRule
    {
        /// <summary>
        /// This is the open generic definition, compared with each activity type's generic
        /// definition so that ForEach with any item type matches.
        /// </summary>
        private static readonly Type ForEachType = typeof(ForEach<>);

        private const string RuleId = "ST-DBP-027";
        private const TraceLevel DefaultErrorLevel = TraceLevel.Warning;

        internal static Rule<IWorkflowModel> Get()
        {
            // The name, recommendation and error-format texts come from the design resource class,
            // and the rule starts at Warning level.
            var workflowRule = new Rule<IWorkflowModel>(
                UiPath_System_Activities_Design.ST_DBP_027_Name,
                RuleId,
                Inspect)
            {
                RecommendationMessage = UiPath_System_Activities_Design.ST_DBP_027_Recommendation,
                DefaultErrorLevel = TraceLevel.Warning
            };

            return workflowRule;
        }

        private static InspectionResult Inspect(IWorkflowModel workflowModel, Rule ruleInstance) 
        {
            var messageList = new List<InspectionMessage>();
            WalkThroughForEach(workflowModel.Root, messageList);
            if (messageList.Count > 0)
            {
                return new InspectionResult()
                {
                    ErrorLevel = ruleInstance.ErrorLevel, 
                    HasErrors = true,
                    RecommendationMessage = ruleInstance.RecommendationMessage,
                    InspectionMessages = messageList
                };
            }

            return new InspectionResult {HasErrors = false};
        }

        /// <summary>
        /// Type.GetType resolves the model's type name string. An unresolved name, or a type that
        /// is not generic, leaves the definition null, so neither case matches ForEach.
        /// </summary>
        private static void WalkThroughForEach(IActivityModel activityModel
                                            , List<InspectionMessage> messageList)
        {
            if (activityModel == null)
            {
                return;
            }

            var activityType = Type.GetType(activityModel.Type);
            var activityTypeDefinition = activityType != null && activityType.IsGenericType
                ? activityType?.GetGenericTypeDefinition()
                : null;

            if (ForEachType == activityTypeDefinition)
            {
                // Only the first child subtree is searched for persistent activities. Other
                // children are reached only by the general walk below.
                WalkThroughPersistance(activityModel.Children?.FirstOrDefault(), messageList);
            }

            // The walk also descends into ForEach children. A persistent activity inside two
            // nested ForEach loops is therefore found from each loop and reported twice.
            foreach (var child in activityModel.Children)
            {
                WalkThroughForEach(child, messageList);
            }
        }

        /// <summary>
        /// A depth-first search that records a persistent activity and stops descending below it,
        /// so persistent activities nested inside a reported one add no further messages.
        /// </summary>
        private static void WalkThroughPersistance(IActivityModel activityModel
                                                 , List<InspectionMessage> messageList)
        {
            if (activityModel == null)
            {
                return;
            }

            var activityType = Type.GetType(activityModel.Type);
            var activityTypeAttribute = activityType?.GetCustomAttribute<PersistentActivityAttribute>();

            if (activityTypeAttribute != null)
            {
                // ActivityId is the defined expression of the property whose DisplayName is "Id".
                // It is null when no such property exists.
                messageList.Add(new ActivityMessage
                {
                    Message = string.Format(UiPath_System_Activities_Design.ST_DBP_027_ErrorFormat), ActivityId = activityModel.Properties?.FirstOrDefault(p => p.DisplayName == "Id")?.DefinedExpression,
                });
                return;
            }

            foreach (var child in activityModel.Children)
            {
                WalkThroughPersistance(child, messageList);
            }
        }
    }
}
