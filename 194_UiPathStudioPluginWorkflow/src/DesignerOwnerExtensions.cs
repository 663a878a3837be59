using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// What the designer behaviors read off an open designer through its services: the model
    /// root, the workflow's activity builder and root variables, the selection and the view; and
    /// the imports (namespaces and assembly references) that the types used in the workflow need.
    /// </summary>
    public static class DesignerOwnerExtensions
    {
        public static ModelItem GetRootModelItem(this IDesignerOwner designerOwner)
        {
            return designerOwner?.GetService<ModelService>()?.Root;
        }

        public static ActivityBuilder GetActivityBuilder(this IDesignerOwner designerOwner)
        {
            return designerOwner.GetRootModelItem()?.GetCurrentValue() as ActivityBuilder;
        }

        /// <summary>
        /// The variables that the workflow's root activity declares.
        /// </summary>
        public static IEnumerable<ModelItem> GetRootVariables(this IDesignerOwner designerOwner)
        {
            return (IEnumerable<ModelItem>)designerOwner.GetRootModelItem().GetVariableCollection() ?? Enumerable.Empty<ModelItem>();
        }

        public static DesignerView GetDesignerView(this IDesignerOwner designerOwner)
        {
            return designerOwner?.GetService<DesignerView>();
        }

        /// <summary>
        /// The items selected in the designer; none when nothing is.
        /// </summary>
        public static IEnumerable<ModelItem> GetSelectedItems(this IDesignerOwner designerOwner)
        {
            var context = designerOwner.GetDesignerView()?.Context ?? designerOwner.GetRootModelItem()?.GetEditingContext();
            return context?.Items.GetValue<Selection>()?.SelectedObjects ?? Enumerable.Empty<ModelItem>();
        }

        /// <summary>
        /// Lets the handler see, and block, the commands that the designer view is asked to run.
        /// </summary>
        public static void AddPreviewCanExecuteHandler(this IDesignerOwner designerOwner, CanExecuteRoutedEventHandler handler)
        {
            var view = designerOwner.GetDesignerView();
            if (view != null)
            {
                CommandManager.AddPreviewCanExecuteHandler(view, handler);
            }
        }

        public static void RemovePreviewCanExecuteHandler(this IDesignerOwner designerOwner, CanExecuteRoutedEventHandler handler)
        {
            var view = designerOwner.GetDesignerView();
            if (view != null)
            {
                CommandManager.RemovePreviewCanExecuteHandler(view, handler);
            }
        }

        /// <summary>
        /// Adds to the workflow's imports the namespace and the assembly of each type (and of its
        /// type arguments), so that expressions can name them; what is imported already stays once.
        /// </summary>
        public static void RegisterTypes(this IDesignerOwner designerOwner, IEnumerable<Type> types)
        {
            var builder = designerOwner.GetActivityBuilder();
            if (builder == null || types == null)
            {
                return;
            }

            var allTypes = types.Where(type => type != null).SelectMany(Flatten).Distinct().ToList();
            designerOwner.RegisterNamespaces(allTypes.Select(type => type.Namespace));

            var references = TextExpression.GetReferencesForImplementation(builder)?.ToList() ?? new List<AssemblyReference>();
            var referencedNames = new HashSet<string>(references.Select(reference => reference.AssemblyName?.Name).Where(name => name != null));
            var added = false;
            foreach (var assembly in allTypes.Select(type => type.Assembly).Distinct())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }

                var name = assembly.GetName();
                if (referencedNames.Add(name.Name))
                {
                    references.Add(new AssemblyReference { AssemblyName = new AssemblyName(name.Name) });
                    added = true;
                }
            }

            if (added)
            {
                TextExpression.SetReferencesForImplementation(builder, references);
            }
        }

        /// <summary>
        /// Adds the namespaces to the workflow's imports; those imported already stay once.
        /// </summary>
        public static void RegisterNamespaces(this IDesignerOwner designerOwner, IEnumerable<string> namespaces)
        {
            var builder = designerOwner.GetActivityBuilder();
            if (builder == null || namespaces == null)
            {
                return;
            }

            var imported = TextExpression.GetNamespacesForImplementation(builder)?.ToList() ?? new List<string>();
            var toAdd = namespaces.Where(ns => !string.IsNullOrEmpty(ns) && !imported.Contains(ns)).Distinct().ToList();
            if (toAdd.Count == 0)
            {
                return;
            }

            imported.AddRange(toAdd);
            TextExpression.SetNamespacesForImplementation(builder, imported);
        }

        /// <summary>
        /// The items that a model change takes out and puts in: the old and the new value of a
        /// property, or the item added to or removed from a collection or dictionary.
        /// </summary>
        public static (ModelItem From, ModelItem To) GetChangedActivities(this ModelChangeInfo changeInfo)
        {
            switch (changeInfo?.ModelChangeType)
            {
                case ModelChangeType.PropertyChanged:
                    return (changeInfo.OldValue, changeInfo.Value);
                case ModelChangeType.CollectionItemAdded:
                case ModelChangeType.DictionaryKeyValueAdded:
                    return (null, changeInfo.Value);
                case ModelChangeType.CollectionItemRemoved:
                case ModelChangeType.DictionaryKeyValueRemoved:
                    return (changeInfo.Value, null);
                default:
                    return (null, null);
            }
        }

        private static IEnumerable<Type> Flatten(Type type)
        {
            yield return type;
            if (type.IsGenericType)
            {
                foreach (var argument in type.GetGenericArguments().SelectMany(Flatten))
                {
                    yield return argument;
                }
            }
        }
    }
}
