/*
 * Helpers for rewriting workflows around local triggers: finding a trigger that sits outside a
 * trigger scope, classifying activities by the kind the refactoring service reports, walking an
 * activity tree as parent/child pairs, and swapping or wrapping activities.
 * WrapInsideActivityBuilder rebuilds a DynamicActivity's metadata around a new implementation,
 * then appends a running counter to each IdRef inside it. The remaining methods build VB or C#
 * expressions, variables and arguments from text, depending on the expression language.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Project;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;

public static class TriggerExtensions
{
    private const string GeneratedUniqueIdRefTemplate = "Generated_{0}";

    /// <summary>
    /// Shared by all calls in the process and only ever incremented, so each
    /// GetGeneratedUniqueIdRef result differs from the earlier ones.
    /// </summary>
    private static int _generatedIdRefCounter;

    /// <summary>
    /// Walks the tree in pre-order and returns true with the first trigger whose direct parent is
    /// not a trigger scope. For example, a Sequence holding a TriggerScope with a trigger, followed
    /// by a bare trigger, yields the bare one.
    /// </summary>
    public static bool ShouldRunInParallel(this Activity root, IRefactoringsService refactoringsService, out Activity trigger)
    {
        trigger = null;

        var allActivities = root.GetAllActivitiesWithParent(isRoot: true).ToList();

        foreach (var (parent, activity) in allActivities)
        {
            // Only the immediate parent is checked, so a trigger nested deeper inside a scope,
            // such as under a Sequence within it, still counts.
            if (activity.IsTriggerActivity(refactoringsService) && parent.IsTriggerScopeActivity(refactoringsService))
            {
                continue;
            }

            if (activity.IsTriggerActivity(refactoringsService))
            {
                trigger = activity;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The kind is a string reported by the trigger refactoring instance for the activity's type;
    /// when no instance is available the comparison is false.
    /// </summary>
    public static bool IsTriggerActivity(this Activity activity, IRefactoringsService refactoringsService) =>
        refactoringsService.GetTriggerRefactoringInstance()
                           ?.GetActivityType(activity?.GetType()) == "Trigger";

    public static bool IsTriggerScopeActivity(this Activity activity, IRefactoringsService refactoringsService) =>
        refactoringsService.GetTriggerRefactoringInstance()
                           ?.GetActivityType(activity?.GetType()) == "TriggerScope";

    public static bool IsStopTriggersActivity(this Activity activity, IRefactoringsService refactoringsService) =>
        refactoringsService.GetTriggerRefactoringInstance()
                           ?.GetActivityType(activity?.GetType()) == "StopTriggers";

    public static bool IsStartTriggersActivity(this Activity activity, IRefactoringsService refactoringsService) =>
        refactoringsService.GetTriggerRefactoringInstance()
                           ?.GetActivityType(activity?.GetType()) == "StartTriggers";

    public static bool IsBreakActivity(this Activity activity, IRefactoringsService refactoringsService) =>
        refactoringsService.GetTriggerRefactoringInstance()
                           ?.GetActivityType(activity?.GetType()) == "Break";

    public static void ReplaceChild(this Sequence parent, Activity placeholder, Activity implementation)
    {
        // A placeholder not found in the list leaves the sequence unchanged; otherwise the
        // implementation takes its exact position, so index 2 stays index 2.
        var index = parent.Activities.IndexOf(placeholder);

        if (index < 0) return;

        parent.Activities.RemoveAt(index);
        parent.Activities.Insert(index, implementation);
    }

    public static void ReplaceAllChildren(this Sequence parent, Activity implementation)
    {
        parent.Activities.Clear();
        parent.Activities.Add(implementation);
    }

    public static IEnumerable<(Activity Parent, Activity Implementation)> GetAllActivitiesWithParent(
        this Activity root, bool isRoot = true)
    {
        // A DynamicActivity is walked through the activity returned by its Implementation factory,
        // not through itself.
        if (root is DynamicActivity dynamicImplementation)
        {
            try
            {
                return dynamicImplementation.Implementation.Invoke().GetAllActivitiesWithParentPrivate(isRoot);
            }
            catch
            {
                // If the factory throws, the root alone is reported when it is the top level, and
                // a nested one contributes nothing.
                return isRoot
                    ? new[]
                    {
                        (Parent: (Activity)null, Implementation: root)
                    }
                    : Enumerable.Empty<(Activity Parent, Activity Implementation)>();
            }
        }

        return root.GetAllActivitiesWithParentPrivate(isRoot);
    }

    /// <summary>
    /// Yields lazily in pre-order: first the root with a null parent (top level only), then each
    /// direct child paired with its parent, before that child's own descendants.
    /// </summary>
    private static IEnumerable<(Activity Parent, Activity Implementation)> GetAllActivitiesWithParentPrivate(
        this Activity root, bool isRoot = true)
    {
        if (root == null) yield break;

        if (isRoot)
        {
            yield return new(null, root);
        }

        foreach (var child in root.GetDirectChildren(false))
        {
            yield return new(root, child);

            // Recursing through the public method also expands nested DynamicActivity children;
            // isRoot false keeps each child from being listed twice.
            foreach (var childWithParent in child.GetAllActivitiesWithParent(false))
            {
                yield return childWithParent;
            }
        }
    }

    public static ActivityBuilder WrapInsideActivityBuilder(this DynamicActivity workflow, Activity implementation)
    {
        var activityBuilder = new ActivityBuilder
        {
            Implementation = implementation, Name = workflow.Name
        };

        foreach (var attribute in workflow.Attributes)
            activityBuilder.Attributes.Add(attribute);

        foreach (var constraint in workflow.Constraints)
            activityBuilder.Constraints.Add(constraint);

        foreach (DynamicActivityProperty property in workflow.Properties)
        {
            // Properties keep their name, type and attributes, but their values are reset to null.
            var prop = new DynamicActivityProperty {
                Name = property.Name,
                Type = property.Type,
                Value = null
            };

            foreach (var attribute in property.Attributes)
            {
                prop.Attributes.Add(attribute);
            }

            activityBuilder.Properties.Add(prop);
        }

        // VB settings, IdRef and expression editor are copied only when present; namespaces and
        // references in scope are copied unconditionally below.
        var vbSettings = VisualBasic.GetSettings(workflow);

        if (vbSettings != null)
        {
            VisualBasic.SetSettings(activityBuilder, vbSettings);
        }

        var idRef = WorkflowViewState.GetIdRef(workflow);
        if (idRef != null)
        {
            WorkflowViewState.SetIdRef(activityBuilder, idRef);
        }
        
        var expressionEditor = ExpressionActivityEditor.GetExpressionActivityEditor(workflow);
        if (expressionEditor != null)
        {
            ExpressionActivityEditor.SetExpressionActivityEditor(activityBuilder, expressionEditor);
        }

        activityBuilder.SetNamespacesForImplementation(TextExpressionHelper.GetNamespacesInScope(workflow));
        activityBuilder.SetReferencesForImplementation(TextExpressionHelper.GetReferencesInScope(workflow));

        MakeIdRefsUnique(activityBuilder);

        return activityBuilder;
    }

    public static Activity WrapInsideSequence(this List<Activity> activities)
    {
        var implementation = new Sequence();

        activities.ForEach(implementation.Activities.Add);

        return implementation;
    }

    /// <summary>
    /// Any language other than VB produces the C# form; ToValue, ToOutArgumentReference and
    /// ToInArgumentValue follow the same rule.
    /// </summary>
    public static Variable<T> ToVariableWithDefaultValue<T>(this string defaultValue, string name, ExpressionLanguage language)
    {
        if (language == ExpressionLanguage.VB)
        {
            return new Variable<T>()
            {
                Name = name,
                Default = new VisualBasicValue<T>(defaultValue)
            };
        }

        return new Variable<T>()
        {
            Name = name,
            Default = new CSharpValue<T>(defaultValue)
        };
    }

    public static CodeActivity<T> ToValue<T>(this string expressionText, ExpressionLanguage language)
    {
        if (language == ExpressionLanguage.VB)
        {
            return new VisualBasicValue<T>(expressionText);
        }
        
        return new CSharpValue<T>(expressionText);
    }

    /// <summary>
    /// The name becomes a reference expression, so the out argument writes to the variable or
    /// argument it names.
    /// </summary>
    public static OutArgument<T> ToOutArgumentReference<T>(this string name, ExpressionLanguage language)
    {
        if (language == ExpressionLanguage.VB)
        {
            return new VisualBasicReference<T>(name);
        }
        
        return new CSharpReference<T>(name);
    }

    public static InArgument<T> ToInArgumentValue<T>(this string name, ExpressionLanguage language)
    {
        if (language == ExpressionLanguage.VB)
        {
            return new VisualBasicValue<T>(name);
        }

        return new CSharpValue<T>(name);
    }

    /// <summary>
    /// Appends a counter, starting at 0, to each IdRef in pre-order, including the implementation
    /// root. Activities without an IdRef are skipped and do not advance the counter, so
    /// "Sequence_1" becomes "Sequence_10" and the next "Assign_1" becomes "Assign_11".
    /// </summary>
    private static void MakeIdRefsUnique(ActivityBuilder activityBuilder)
    {
        var counter = 0;

        activityBuilder.Implementation.GetAllActivitiesWithParent()
           .ToList()
           .Select(a => a.Implementation)
           .Where(a => a != null && !string.IsNullOrEmpty(WorkflowViewState.GetIdRef(a)))
           .ForEach((a) =>
            {
                WorkflowViewState.SetIdRef(a, WorkflowViewState.GetIdRef(a) + counter.ToString());
                counter++;
            });
    }

    public static string GetGeneratedUniqueIdRef()
    {
        // Post-increment returns the current value first, so calls yield "Generated_0", then
        // "Generated_1", and so on.
        return string.Format(GeneratedUniqueIdRefTemplate, _generatedIdRefCounter++);
    }
}
