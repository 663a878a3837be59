using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedItemsResolver.Services
{
    public static class WorkflowTreeBuilder
    {
        /// <summary>
        /// Returns the root scope of all expressions loaded in Studio, including expressions of arguments defined in the project level.
        /// </summary>
        /// <param name="activity">The activity/expression container at the current level of recursion.</param>
        /// <param name="parentScope">The scope of direct predecessors of this expression where expressions would be in a scope visible to our current expression.</param>
        /// <param name="workflowArguments">The workflow arguments defined in the project level.</param>
        /// <returns>The scope of the current activity, expressions in predecessors are also contained in the ParentScopes property of the scope.</returns>
        public static ExpressionsInScope GetRootScope(IExpressionContainer? activity, ExpressionsInScope? parentScope, IReadOnlyCollection<IArgumentModel>? workflowArguments)
        {
            // Nothing to scope when there is neither an activity nor any workflow argument;
            // callers must handle a null root. An empty argument collection counts the same as
            // null.
            if (activity == null && workflowArguments?.Any() != true) return null;

            // Argument expressions are replaced by "_"-named copies so that arguments from
            // different argument groups compare by visible shape rather than by name.
            var expressions = activity?.GetExpressions().StripArgumentNames().ToList() ?? new List<IExpressionModel>();
            // Variables declared on the nearest enclosing activity (or the state itself when the
            // walk reaches a state) are what this scope contributes.
            var activityVariables = activity == null ? new List<IVariableModel>() : GetVariablesForExpression(activity).ToList();

            // Outer-scope items start from the immediate parent, so the nearest activity's own
            // items are not repeated here. Workflow arguments are appended at every level, so each
            // scope in the tree carries them again.
            var variables = (activity != null ? GetOuterScopeVariablesForExpression(activity.ImmediateParent as IActivityModel) : new List<IVariableModel>())
                .Concat(workflowArguments ?? Enumerable.Empty<IArgumentModel>())
                .ToList();

            // The scope is created before the children are visited because each child scope keeps
            // a reference to it as its parent.
            ExpressionsInScope currentScope = new ExpressionsInScope(expressions, activityVariables, variables, activity?.Id, parentScope, null);

            //we need to find all of the expressions being part of this scope, recursively
            //so we'll call GetRootScope for all of the child expressions in this activity (recursively)
            var childExpressionContainers = activity?.GetChildExpressionContainers() ?? Enumerable.Empty<IExpressionContainer>();
            foreach (var childExpressionContainer in childExpressionContainers)
            {
                // The same workflow arguments are passed down. A child container is never null, so
                // the recursion returns a scope for each one, and the null check only guards the
                // contract.
                var childScope = GetRootScope(childExpressionContainer, currentScope, workflowArguments);
                if (childScope != null)
                {
                    currentScope.ChildScopes.Add(childScope);
                }
            }

            return currentScope;
        }

        /// <summary>
        /// If two "objects" from two different models are compared, in the VB expression editor, we expect them to have the same "visible" name.
        /// We use the placeholder name "_", to account for the fact that the two arguments might be defined in different argument groups.
        /// </summary>
        /// <param name="arguments"></param>
        private static IEnumerable<IVariableModel> StripArgumentNames(this IEnumerable<IArgumentModel> arguments)
        {
            // Same rename as for expressions: the arguments become variables named "_", keeping
            // type, direction and default.
            return arguments.Select(StripArgumentName<IVariableModel>);
        }

        private static IEnumerable<IExpressionModel> StripArgumentNames(this IEnumerable<IExpressionModel> expressions)
        {
            return expressions.Select(
                expression =>
                {
                    // Only arguments are rewritten; other expression models pass through
                    // unchanged.
                    if (!(expression is IArgumentModel argumentModel))
                        return expression;

                    return StripArgumentName<IExpressionModel>(argumentModel);
                });
        }

        private static IEnumerable<IVariableModel> GetVariablesForExpression(IExpressionContainer activity)
        {
            // The walk stops at a flow node or state, so a container inside one has no activity
            // parent.
            var activityParent = GetActivityParent(activity);
            if (activityParent == null)
                return activity is IStateModel state ? state.Variables : Enumerable.Empty<IVariableModel>();

            List<IVariableModel> variables = new List<IVariableModel>();
            AddRange(variables, activityParent.Variables);
            AddRange(variables, activityParent.DelegateArguments);
            // Arguments are name-stripped before being added alongside variables and delegate
            // arguments.
            AddRange(variables, activityParent.Arguments.StripArgumentNames());

            return variables;
        }

        /// <summary>
        /// Retrieves all the variables and arguments of all activities between the start and this activity in the activity tree.
        /// Necessary for activities such as ParallelFor, TryCatch and the like
        /// </summary>
        /// <param name="activity"></param>
        /// <returns></returns>
        private static IEnumerable<IVariableModel> GetOuterScopeVariablesForExpression(IExpressionContainer? activity)
        {
            // Called with the parent of the current activity; a null or non-activity parent yields
            // no outer items.
            var activityParent = GetActivityParent(activity);

            if (activityParent == null)
                return Enumerable.Empty<IVariableModel>();

            List<IVariableModel> variables = new List<IVariableModel>();
            // Each of the three walks climbs the whole ImmediateParent chain to the root, so an
            // item declared on an ancestor appears once per walk result and grouping is by kind,
            // not by depth.
            var recVariables = GetVariablesRecursively(activityParent);
            var recArgs = GetArgumentsRecursively(activityParent);
            var recDelegateArgs = GetDelegateArgumentsRecursively(activityParent);

            AddRange(variables, recVariables);
            AddRange(variables, recDelegateArgs);
            AddRange(variables, recArgs.StripArgumentNames());

            return variables;
        }

        /// <summary>
        /// Pre-order, depth-first enumeration of an activity and every descendant; a null Children
        /// list ends a branch.
        /// </summary>
        private static IEnumerable<IActivityModel> GetActivitiesRecursively(IActivityModel? root)
        {
            if (root is null) yield break;

            yield return root;

            if (root.Children is null) yield break;

            foreach (var child in root.Children)
            {
                foreach (var activity in GetActivitiesRecursively(child))
                {
                    yield return activity;
                }
            }
        }

        private static IEnumerable<IVariableModel> GetVariablesRecursively(IActivityModel activity)
        {
            if (activity == null)
            {
                return new List<IVariableModel>();
            }

            List<IVariableModel> variables = new List<IVariableModel>();
            foreach (var variable in activity.Variables)
            {
                variables.Add(variable);
            }

            // The climb continues only while the parent is an activity; the first non-activity
            // parent (flow node, state, container) ends it.
            for (IActivityModel parent = activity.ImmediateParent as IActivityModel; parent != null; parent = parent.ImmediateParent as IActivityModel)
            {
                AddRange(variables, parent.Variables);
            }

            return variables;
        }

        private static IEnumerable<IArgumentModel> GetArgumentsRecursively(IActivityModel activity)
        {
            if (activity == null)
            {
                return Enumerable.Empty<IArgumentModel>();
            }

            List<IArgumentModel> variables = new List<IArgumentModel>();
            foreach (var variable in activity.Arguments)
            {
                variables.Add(variable);
            }

            for (IActivityModel parent = activity.ImmediateParent as IActivityModel; parent != null; parent = parent.ImmediateParent as IActivityModel)
            {
                AddRange(variables, parent.Arguments);
            }

            return variables;
        }

        private static IEnumerable<IVariableModel> GetDelegateArgumentsRecursively(IActivityModel activity)
        {
            if (activity == null)
            {
                return new List<IVariableModel>();
            }

            List<IVariableModel> variables = new List<IVariableModel>();
            foreach (var variable in activity.DelegateArguments)
            {
                variables.Add(variable);
            }

            for (IActivityModel parent = activity.ImmediateParent as IActivityModel; parent != null; parent = parent.ImmediateParent as IActivityModel)
            {
                AddRange(variables, parent.DelegateArguments);
            }

            return variables;
        }

        private static IActivityModel? GetActivityParent(IExpressionContainer? activity)
        {
            // The walk starts at the container itself, so an activity container returns itself.
            for (IWorkflowElement parent = activity; parent != null; parent = parent.ImmediateParent)
            {
                if (parent is IActivityModel variable)
                {
                    return variable;
                }

                // A flow node or state boundary ends the search before any activity above it is
                // reached.
                if (parent is IFlowNodeModel || parent is IStateModel)
                {
                    break;
                }
            }

            return null;
        }

        private static T StripArgumentName<T>(IArgumentModel argumentModel)
            where T : class
        {
            // A fresh ArgumentModel is built instead of renaming in place, so the source model
            // keeps its real name. The result is cast with "as", so T must be an interface that
            // ArgumentModel implements, otherwise the result is null.
            return new ArgumentModel
            {
                Name = "_",
                DisplayName = "_",
                Type = argumentModel.Type,
                Direction = argumentModel.Direction,
                DefaultValue = argumentModel.DefaultValue,
                DefinedExpression = argumentModel.DefinedExpression,
                HasLiteralExpression = argumentModel.HasLiteralExpression
            } as T;
        }

        private static void AddRange<T>(List<T> list, IEnumerable<T> value)
        {
            // Null collections on the models are skipped rather than throwing.
            if (value != null)
            {
                list.AddRange(value);
            }
        }
    }
}
