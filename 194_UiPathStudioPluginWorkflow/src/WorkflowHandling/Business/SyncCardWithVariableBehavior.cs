/*
 * After a model change, takes the changed root item and posts work to the dispatcher that walks
 * every activity under it. Each activity with a scope assistant that has no name set gets a
 * generated variable name. A name starts from the assistant's default and gains a numeric suffix
 * until it clashes neither with the root's variables nor with names held by enclosing scope
 * activities. Because the work goes through BeginInvoke, naming happens in the dispatcher callback
 * rather than during the change handler.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    [ExcludeFromCodeCoverage]
    internal class SyncCardWithVariableBehavior : ModelService_ModelChangedBehavior
    {
        public SyncCardWithVariableBehavior(IBusinessExtensionsService businessExtensionsService, IDispatcherService dispatcher)
        {
            // The extensions service is required. The dispatcher is not null-checked, although
            // every processed change uses it.
            _businessExtensionsService = businessExtensionsService ?? throw new ArgumentNullException(nameof(businessExtensionsService));
            _dispatcher = dispatcher;
        }

        public override void Execute(IDesignerOwner designerOwner,
                                     ModelChangedEventArgs contextObject)
        {
            var changeInfo = contextObject?.ModelChangeInfo;
            if (changeInfo is null)
            {
                return;
            }

            // Item2 of the returned tuple is the root to scan, and Item1 is ignored.
            var rootModelItem = changeInfo.GetChangedActivities().Item2;
            if (rootModelItem != null)
            {
                ProcessCards(designerOwner, rootModelItem, AddScopeVariable);
            }
        }

        private void ProcessCards(IDesignerOwner designerOwner, ModelItem rootModelItem, Action<ModelItem, IScopeAssistant> processCard)
        {
            _dispatcher.BeginInvoke(() =>
            {
                // The model service is fetched inside the callback, so the scan reads the model as
                // it is when the callback runs.
                var modelService = designerOwner.GetService<ModelService>();
                
                var activities = modelService.GetActivities(rootModelItem);
                foreach (var activityModelItem in activities)
                {
                    // Activities without a scope assistant are left untouched.
                    var scopeAssistant = _businessExtensionsService.GetScopeAssistant(activityModelItem);
                    if (scopeAssistant != null)
                    {
                        processCard(activityModelItem, scopeAssistant);
                    }
                }
            }, false);
        }

        private void AddScopeVariable(ModelItem activityModelItem, IScopeAssistant scopeAssistant)
        {
            CreateUniqueVariableAndAttachItToCard(activityModelItem, scopeAssistant);
        }

        private void CreateUniqueVariableAndAttachItToCard(ModelItem activityModelItem, IScopeAssistant scopeAssistant)
        {
            //this will filter passthroughs and detach events
            if (activityModelItem.GetActivityId() != null)
            {
                return;
            }

            // An activity whose name is already set keeps it, so repeated changes do not rename
            // the same card.
            if (scopeAssistant.IsNameSet(activityModelItem))
            {
                return;
            }

            // Uniqueness is checked against the workflow root's variable collection, not against
            // the variables of intermediate scopes.
            var rootModelItem = activityModelItem.GetEditingContext().GetRootModelItem();
            var pendingNames = new HashSet<string>();
            // Walking up the parents collects the names of enclosing scope activities, so a nested
            // card does not reuse an outer card's name.
            var parent = activityModelItem.Parent;
            while (parent != null)
            {
                var scopeParentAssistant = _businessExtensionsService.GetScopeAssistant(parent);
                if (scopeParentAssistant != null)
                {
                    var previousName = scopeParentAssistant.GetVariableName(parent);
                    if (previousName != null)
                    {
                        pendingNames.Add(previousName);
                    }
                }

                parent = parent.Parent;
            }

            var scopeDisplayName = GenerateVariableName(scopeAssistant.DefaultVariableName, rootModelItem, pendingNames);
            scopeAssistant.SetName(activityModelItem, scopeDisplayName);
        }

        private static string GenerateVariableName(string defaultVariableName, ModelItem rootModelItem, HashSet<string> pendingNames)
        {
            var uniqueVarName = defaultVariableName;
            // With no root item the default name is returned unchanged, and the pending names are
            // not checked.
            if (rootModelItem != null)
            {
                uniqueVarName = GetUniqueVariableName(uniqueVarName, rootModelItem, pendingNames);
            }

            return uniqueVarName;
        }

        private static string GetUniqueVariableName(string varName, ModelItem targetModelItem, HashSet<string> reservedNames)
        {
            var variables = targetModelItem.GetVariableCollection();

            // With no variable collection the name is also returned unchecked, even if it matches
            // a reserved name.
            if (variables == null)
            {
                return varName;
            }

            var newVarName = varName;
            var idx = 1;
            // Suffixes start at 2 because idx is pre-incremented. For default "x" with "x" and
            // "x2" taken, the loop tries "x2", then "x3", and returns "x3".
            while (variables.Any(x => (x.GetCurrentValue() as Variable)?.Name == newVarName) || reservedNames.Contains(newVarName))
            {
                newVarName = $"{varName}{++idx}";
            }

            return newVarName;
        }

        private readonly IBusinessExtensionsService _businessExtensionsService;
        private readonly IDispatcherService _dispatcher;
    }
}
