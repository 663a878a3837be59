using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Annotations;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Reads the designer's model tree: names, types and ids of its items, the variables and
    /// arguments in scope at an item, and the activities below an item.
    /// </summary>
    public static class ModelItemExtensions
    {
        private const string VariablesPropertyName = "Variables";
        private const string ActivitiesPropertyName = "Activities";
        private const string HandlerPropertyName = "Handler";
        private const string BodyPropertyName = "Body";

        /// <summary>
        /// The Name property of a variable, argument or activity; null when the item has none.
        /// </summary>
        public static string GetName(this ModelItem item)
        {
            return item?.Properties.Find(ModelItemPropertyNames.Name)?.ComputedValue?.ToString();
        }

        public static string GetVariableName(this ModelItem variable)
        {
            return variable?.GetCurrentValue() is Variable v ? v.Name : variable.GetName();
        }

        /// <summary>
        /// The name of a variable item; null for any other item.
        /// </summary>
        public static string TryGetVariableName(this ModelItem item)
        {
            return item?.GetCurrentValue() is Variable v ? v.Name : null;
        }

        /// <summary>
        /// The type of the values a variable holds (String for a Variable&lt;String&gt;).
        /// </summary>
        public static Type GetVariableType(this ModelItem variable)
        {
            if (variable?.GetCurrentValue() is Variable v)
            {
                return v.Type;
            }

            return variable?.ItemType.GenericTypeArguments.FirstOrDefault();
        }

        /// <summary>
        /// The value type of a variable or argument item; the item's own type for anything else.
        /// </summary>
        public static Type GetModelItemType(this ModelItem item)
        {
            switch (item?.GetCurrentValue())
            {
                case Variable variable:
                    return variable.Type;
                case DynamicActivityProperty argument:
                    return argument.Type?.IsGenericType == true && typeof(Argument).IsAssignableFrom(argument.Type)
                        ? argument.Type.GetGenericArguments()[0]
                        : argument.Type;
                default:
                    return item?.ItemType;
            }
        }

        public static bool IsVariable(this ModelItem item) => item != null && typeof(Variable).IsAssignableFrom(item.ItemType);

        /// <summary>
        /// True for an argument of the workflow (a property of its activity builder).
        /// </summary>
        public static bool IsArgument(this ModelItem item) => item != null && typeof(DynamicActivityProperty).IsAssignableFrom(item.ItemType);

        /// <summary>True for an argument that an activity delegate hands to its handler.</summary>
        public static bool IsDelegateArgument(this ModelItem item) => item != null && typeof(DelegateArgument).IsAssignableFrom(item.ItemType);

        public static bool IsActivity(this ModelItem item) => item != null && typeof(Activity).IsAssignableFrom(item.ItemType);

        public static bool IsFlowchart(this ModelItem item) => item != null && typeof(Flowchart).IsAssignableFrom(item.ItemType);

        public static bool IsStateMachine(this ModelItem item) => item != null && typeof(StateMachine).IsAssignableFrom(item.ItemType);

        /// <summary>
        /// The DisplayName of an activity; the item type's name when it has none.
        /// </summary>
        public static string GetDisplayName(this ModelItem item)
        {
            if (item == null)
            {
                return null;
            }

            var displayName = item.Properties.Find(ModelItemPropertyNames.DisplayName)?.ComputedValue as string;
            return string.IsNullOrEmpty(displayName) ? item.ItemType.Name : displayName;
        }

        /// <summary>
        /// The annotation the user wrote on the item; null when there is none.
        /// </summary>
        public static string GetAnnotation(this ModelItem item)
        {
            if (item == null)
            {
                return null;
            }

            var annotation = item.Properties.Find(ModelItemPropertyNames.AnnotationText)?.ComputedValue as string;
            return annotation ?? Annotation.GetAnnotationText(item.GetCurrentValue());
        }

        /// <summary>
        /// Whether an argument is marked required; null for an item that is no argument.
        /// </summary>
        public static bool? GetIsRequired(this ModelItem item)
        {
            if (item?.GetCurrentValue() is not DynamicActivityProperty argument)
            {
                return null;
            }

            return argument.Attributes.OfType<RequiredArgumentAttribute>().Any();
        }

        /// <summary>
        /// The runtime id of the activity; null until the workflow has been prepared to run, and
        /// for an item that is no activity.
        /// </summary>
        public static string GetActivityId(this ModelItem item)
        {
            return (item?.GetCurrentValue() as Activity)?.Id;
        }

        /// <summary>
        /// The IdRef that the workflow file keeps for the item.
        /// </summary>
        public static string GetActivityIdRef(this ModelItem item)
        {
            var value = item?.GetCurrentValue();
            return value == null ? null : WorkflowViewState.GetIdRef(value);
        }

        public static ModelItem GetRootModelItem(this ModelItem item) => item?.Root;

        public static ModelItem GetRootModelItem(this EditingContext context) => context?.Services.GetService<ModelService>()?.Root;

        /// <summary>
        /// The activity (or the workflow's activity builder) that declares a variable or holds an
        /// item.
        /// </summary>
        public static ModelItem GetHoldingParent(this ModelItem item)
        {
            for (var parent = item?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.IsActivity() || typeof(ActivityBuilder).IsAssignableFrom(parent.ItemType))
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// The variables that an activity declares; for the workflow's activity builder, those of
        /// its root activity. Null for an item that declares none.
        /// </summary>
        public static ModelItemCollection GetVariableCollection(this ModelItem item)
        {
            if (item != null && typeof(ActivityBuilder).IsAssignableFrom(item.ItemType))
            {
                item = item.Properties.Find(ModelItemPropertyNames.Implementation)?.Value;
            }

            var variables = item?.Properties.Find(VariablesPropertyName);
            return variables != null && variables.IsCollection ? variables.Collection : null;
        }

        public static bool IsSequence(this ModelItem item)
        {
            return item?.GetCurrentValue() is Activity activity && (activity is Sequence || activity.IsBusinessSequence());
        }

        /// <summary>
        /// The sequence of an activity: the activity itself when it is one, else the sequence in
        /// its body or handler. Null when there is none.
        /// </summary>
        public static ModelItem GetInnerSequence(this ModelItem activity)
        {
            if (activity == null)
            {
                return null;
            }

            if (activity.IsSequence())
            {
                return activity;
            }

            foreach (var propertyName in new[] { BodyPropertyName, HandlerPropertyName, ModelItemPropertyNames.Implementation })
            {
                var value = activity.Properties.Find(propertyName)?.Value;
                if (value == null)
                {
                    continue;
                }

                if (value.IsSequence())
                {
                    return value;
                }

                var handler = value.Properties.Find(HandlerPropertyName)?.Value;
                if (handler.IsSequence())
                {
                    return handler;
                }
            }

            return null;
        }

        /// <summary>
        /// True for the sequence right under the workflow's activity builder.
        /// </summary>
        public static bool IsRootSequence(this ModelItem item)
        {
            return item.IsSequence() && item.Parent != null && typeof(ActivityBuilder).IsAssignableFrom(item.Parent.ItemType);
        }

        /// <summary>
        /// True for an activity delegate (an activity action or function) whose handler is a
        /// sequence.
        /// </summary>
        public static bool IsActivityDelegateWithSequence(this ModelItem item)
        {
            return item != null
                && typeof(ActivityDelegate).IsAssignableFrom(item.ItemType)
                && item.Properties.Find(HandlerPropertyName)?.Value.IsSequence() == true;
        }

        /// <summary>
        /// True for activities that hold a list of activities (sequences and the like).
        /// </summary>
        public static bool IsActivityContainer(this ModelItem item) =>
            item?.Properties.Find(ActivitiesPropertyName)?.IsCollection == true;

        /// <summary>
        /// The arguments of the workflow whose activity builder is the item; null for any other item.
        /// </summary>
        public static ModelItemCollection GetArgumentCollection(this ModelItem root)
        {
            if (root == null || !typeof(ActivityBuilder).IsAssignableFrom(root.ItemType))
            {
                return null;
            }

            var arguments = root.Properties.Find(nameof(ActivityBuilder.Properties));
            return arguments != null && arguments.IsCollection ? arguments.Collection : null;
        }

        /// <summary>
        /// Sets a variable's default value to the expression, through the model (so it can be
        /// undone), as <see cref="VariableExtensions.SetDefaultExpression"/> does for a variable.
        /// </summary>
        public static void SetDefaultExpression(this ModelItem variable, string expression, ExpressionLanguage language = ExpressionLanguage.VisualBasic)
        {
            var type = variable?.GetVariableType();
            if (type == null)
            {
                return;
            }

            variable.Properties[nameof(Variable.Default)].SetValue(VariableExtensions.CreateExpressionValue(type, expression, language));
        }

        /// <summary>
        /// True for the workflow's root and for activities that hold a list of activities
        /// (sequences and the like).
        /// </summary>
        public static bool IsRootOrActivityContainer(this ModelItem item)
        {
            if (item == null)
            {
                return false;
            }

            return item.Parent == null
                || typeof(ActivityBuilder).IsAssignableFrom(item.ItemType)
                || item.IsRootSequence()
                || item.Properties.Find(ActivitiesPropertyName)?.IsCollection == true;
        }

        /// <summary>
        /// Whether the property that holds the item may be shown in the property grid.
        /// </summary>
        public static bool IsPropertyBrowsable(this ModelItem item)
        {
            return item?.Source == null || item.Source.IsBrowsable;
        }

        /// <summary>
        /// The activities below the item, the item itself left out.
        /// </summary>
        public static IEnumerable<ModelItem> GetAllActivities(this ModelItem root)
        {
            if (root == null)
            {
                return Enumerable.Empty<ModelItem>();
            }

            return root.GetActivitiesDFS(item => item.IsActivity()).Where(item => item != root);
        }

        /// <summary>
        /// The items below the root, in depth-first order, that the predicate accepts; each item
        /// is visited once.
        /// </summary>
        public static IEnumerable<ModelItem> GetActivitiesDFS(this ModelItem root, Func<ModelItem, bool> predicate)
        {
            var visited = new HashSet<ModelItem>();
            var stack = new Stack<ModelItem>();
            if (root != null)
            {
                stack.Push(root);
            }

            while (stack.Count > 0)
            {
                var item = stack.Pop();
                if (!visited.Add(item))
                {
                    continue;
                }

                if (predicate(item))
                {
                    yield return item;
                }

                foreach (var child in GetChildren(item).Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// The activity that holds the item: the item's own value when it is an activity, else the nearest
        /// activity above it; null when there is none.
        /// </summary>
        public static Activity FindParentActivity(this ModelItem item)
        {
            for (var current = item; current != null; current = current.Parent)
            {
                if (current.GetCurrentValue() is Activity activity)
                {
                    return activity;
                }
            }

            return null;
        }

        /// <summary>
        /// The variables declared on the item and on every item above it, nearest first.
        /// </summary>
        public static IEnumerable<ModelItem> GetAllVariablesToRoot(this ModelItem item)
        {
            for (var current = item; current != null; current = current.Parent)
            {
                var variables = current.Properties.Find(VariablesPropertyName);
                if (variables != null && variables.IsCollection && variables.Collection != null)
                {
                    foreach (var variable in variables.Collection)
                    {
                        yield return variable;
                    }
                }
            }
        }

        /// <summary>
        /// The variables that the activity can read: those of the activities around it.
        /// </summary>
        public static IEnumerable<ModelItem> GetVariablesInScope(this ModelItem activity)
        {
            return activity?.Parent?.GetAllVariablesToRoot() ?? Enumerable.Empty<ModelItem>();
        }

        /// <summary>
        /// The variables in scope at the item, less those that the workflow's root sequence
        /// declares.
        /// </summary>
        public static IEnumerable<ModelItem> GetVariablesExcludingRoot(this ModelItem item)
        {
            return item.GetAllVariablesToRoot().Where(variable => !variable.GetHoldingParent().IsRootSequence());
        }

        /// <summary>
        /// Name and value type of each variable and argument that an expression at the item can
        /// use; a variable hides an outer one and an argument of the same name.
        /// </summary>
        public static IReadOnlyDictionary<string, Type> GetInScopeVariableContext(this ModelItem item)
        {
            var context = new Dictionary<string, Type>();
            foreach (var variable in item.GetAllVariablesToRoot())
            {
                var name = variable.GetVariableName();
                if (!string.IsNullOrEmpty(name) && !context.ContainsKey(name))
                {
                    context[name] = variable.GetModelItemType();
                }
            }

            if (item?.Root?.GetCurrentValue() is ActivityBuilder builder)
            {
                foreach (var argument in builder.Properties)
                {
                    if (!string.IsNullOrEmpty(argument.Name) && !context.ContainsKey(argument.Name))
                    {
                        var type = argument.Type;
                        context[argument.Name] = type?.IsGenericType == true && typeof(Argument).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : type;
                    }
                }
            }

            return context;
        }

        /// <summary>
        /// A new sequence (in the item's editing context) holding the item's activity.
        /// </summary>
        public static ModelItem EncapsulateInSequence(this ModelItem item)
        {
            var sequence = new Sequence();
            if (item?.GetCurrentValue() is Activity activity)
            {
                sequence.Activities.Add(activity);
            }

            return ModelFactory.CreateItem(item?.GetEditingContext(), sequence);
        }

        /// <summary>
        /// The nearest item above this one whose type is the type (or is made from it, for a
        /// generic type definition); null when there is none.
        /// </summary>
        public static ModelItem GetParentOfType(this ModelItem item, Type type)
        {
            for (var parent = item?.Parent; parent != null && type != null; parent = parent.Parent)
            {
                var itemType = parent.ItemType;
                if (type.IsAssignableFrom(itemType) || type.IsGenericTypeDefinition && itemType.IsGenericType && itemType.GetGenericTypeDefinition() == type)
                {
                    return parent;
                }
            }

            return null;
        }

        /// <summary>
        /// The arguments of a workflow (the properties of its activity builder, the root item).
        /// </summary>
        public static IEnumerable<ModelItem> GetProperties(this ModelItem root)
        {
            var properties = root?.Properties.Find("Properties");
            return properties != null && properties.IsCollection && properties.Collection != null
                ? properties.Collection
                : Enumerable.Empty<ModelItem>();
        }

        /// <summary>
        /// Declares the variable on the activity (for the workflow's root, on its root activity);
        /// null when the activity holds no variables.
        /// </summary>
        public static ModelItem AddVariable(this ModelItem activity, Variable variable)
        {
            return activity.GetVariableCollection()?.Add(variable);
        }

        /// <summary>
        /// Places an item that was made on its own (ModelFactory.CreateItem) under a parent, so
        /// that it sees the parent's scope. The designer's model items keep their parent
        /// internally; an item of another kind is left as it is.
        /// </summary>
        public static void SetParent(this ModelItem item, ModelItem parent)
        {
            item?.GetType()
                .GetMethod("SetParent", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(ModelItem) }, null)
                ?.Invoke(item, new object[] { parent });
        }

        private static IEnumerable<ModelItem> GetChildren(ModelItem item)
        {
            foreach (var property in item.Properties)
            {
                if (property.Value == null)
                {
                    continue;
                }

                if (property.IsCollection && property.Collection != null)
                {
                    foreach (var child in property.Collection)
                    {
                        yield return child;
                    }
                }
                else if (property.IsDictionary && property.Dictionary != null)
                {
                    foreach (var child in property.Dictionary.Values)
                    {
                        yield return child;
                    }
                }
                else
                {
                    yield return property.Value;
                }
            }
        }

        /// <summary>
        /// The property at a dotted path ("Body.Handler.DisplayName"): each part before the last is
        /// read as the model item held by the property of that name. Null when a part is missing
        /// or holds no item.
        /// </summary>
        public static ModelProperty GetPropertyByPath(this ModelItem modelItem, string propertyPath)
        {
            if (modelItem == null || string.IsNullOrEmpty(propertyPath))
            {
                return null;
            }

            ModelProperty property = null;
            var current = modelItem;
            foreach (var name in propertyPath.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                property = current.Properties[name];
                if (property == null)
                {
                    return null;
                }

                current = property.Value;
            }

            return property;
        }
    }
}
