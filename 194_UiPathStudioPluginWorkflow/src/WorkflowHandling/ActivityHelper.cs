using System;
using System.Activities;
using System.Activities.Core.Presentation;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public static class ActivityHelper
    {
        /// <summary>The workflow runtime's assembly (System.Activities).</summary>
        public static Assembly SystemActivities => typeof(Activity).Assembly;

        /// <summary>The workflow designer's assembly (System.Activities.Presentation).</summary>
        public static Assembly SystemActivitiesPresentation => typeof(WorkflowDesigner).Assembly;

        /// <summary>The designers of the built-in activities (System.Activities.Core.Presentation).</summary>
        public static Assembly SystemActivitiesCorePresentation => typeof(DesignerMetadata).Assembly;

        /// <summary>
        /// Creates an activity in a generic way
        /// </summary>
        /// <param name="activityType">The type of the activity</param>
        /// <param name="typeArgument">A typing argument of the activity</param>
        /// <returns>The resulting activity</returns>
        public static object CreateActivityOfType(Type activityType, Type typeArgument = null)
        {
            // An explicit type argument is only used for a single-parameter generic; otherwise
            // defaults are derived from the type.
            var typeArguments = typeArgument != null ? new[] { typeArgument } : GetDefaultTypeArguments(activityType);
            return CreateActivityOfType(activityType, typeArguments);
        }

        /// <summary>
        /// Creates an activity in a generic way, using the given type arguments
        /// </summary>
        /// <param name="activityType">The type of the activity</param>
        /// <param name="typeArguments">The type arguments of the activity</param>
        /// <returns>The resulting activity</returns>
        private static object CreateActivityOfType(Type activityType, Type[] typeArguments)
        {
            // Open generic types are closed with the type arguments first; a non-generic type
            // ignores them.
            var obj = activityType.IsGenericTypeDefinition
                ? Activator.CreateInstance(activityType.MakeGenericType(typeArguments))
                : Activator.CreateInstance(activityType);

            // Template factories return the activity they build instead of themselves; the
            // non-generic form gets a null target.
            if (obj is IActivityTemplateFactory factory)
            {
                return factory.Create(null);
            }

            // The generic template factory is called through reflection because its type argument
            // is only known at run time; null target and data object are passed.
            if (activityType.GetInterfaces().Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IActivityTemplateFactory<>)))
            {
                var methodName = nameof(IActivityTemplateFactory<Activity>.Create);
                return obj.GetType().GetMethod(methodName).Invoke(obj, new object[] { null, null }) as Activity;
            }

            // State machine and flowchart nodes are accepted even though they are not activities;
            // anything else yields null.
            if (obj is Activity || obj is State || obj is FinalState || obj is FlowNode)
            {
                return obj;
            }

            return null;
        }

        /// <summary>
        /// Surrounds the given contextItem by a new sequence contaier
        /// </summary>
        /// <param name="item">The model item which should be surrounded by a sequence</param>
        /// <param name="context">The EditingContext in which the operation should be performed</param>
        /// <returns>The new sequence containing the original model item</returns>
        public static ModelItem SurroundItemWithSequence(ModelItem item, EditingContext context)
        {
            ModelItem sequenceItem = null;
            // Wrapping happens inside one editing scope so the morph and the move of the item into
            // the sequence form a single undoable change.
            using (ModelEditingScope modelEditingScope = item.BeginEdit())
            {
                sequenceItem = ModelFactory.CreateItem(context, new Sequence());
                // The sequence takes the item's place in its parent before the item is added as
                // its child.
                MorphHelper.MorphObject(item, sequenceItem);
                sequenceItem.Properties["Activities"].Collection.Add(item);
                modelEditingScope.Complete();
            }

            return sequenceItem;
        }

        /// <summary>
        /// Helper method used to get the type of an activity. For activity templates <see cref="IActivityTemplateFactory{TActivity}"/> it returns the
        /// activity type used as template parameter.
        /// </summary>
        /// <param name="activityType">Type of activity.</param>
        public static Type NormalizeActivityType(Type activityType)
        {
            if (activityType == null)
            {
                return null;
            }

            var templateType = activityType
                .GetInterfaces()
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IActivityTemplateFactory<>));

            if (templateType == null)
            {
                return activityType;
            }

            // For a template factory the created activity type is returned, not the factory type.
            return templateType.GenericTypeArguments.First();
        }

        public static bool HasRequiredCapabilities(ActivityInformation activityInformation)
        {
            // Activities that declare no required capabilities are always supported.
            if (activityInformation == null || activityInformation.RequiredCapabilities == null || activityInformation.RequiredCapabilities.Count == 0)
            {
                return true;
            }

            return activityInformation.RequiredCapabilities.All(requiredCapability => SupportedCapabilities.Contains(requiredCapability));
        }

        public static bool HasRequiredCapabilities(IReadOnlyCollection<string> capabilities)
        {
            if (capabilities == null)
            {
                return true;
            }

            return capabilities.All(requiredCapability => SupportedCapabilities.Contains(requiredCapability));
        }

        private static readonly IReadOnlyList<string> SupportedCapabilities = new[]
        {
            "MultiFile",
            "FileTemplates",
            "DynamicCriteriaFilter",
            "FormDesigner",
        };

        private static Type[] GetDefaultTypeArguments(Type activityType)
        {
            if (!activityType.IsGenericTypeDefinition)
            {
                return null;
            }

            // A single type parameter uses the DefaultTypeArgument attribute if present, else
            // object; several parameters all default to object.
            var typeArgumentsCount = activityType.GetGenericArguments().Length;
            if (typeArgumentsCount == 1)
            {
                return new[]
                {
                    TypeDescriptor.GetAttributes(activityType)?.OfType<DefaultTypeArgumentAttribute>().FirstOrDefault()?.Type ?? typeof(object)
                };
            }

            var typeArguments = new Type[typeArgumentsCount];
            for (int index = 0; index < typeArgumentsCount; index++)
            {
                typeArguments[index] = typeof(object);
            }
            return typeArguments;
        }
    }
}
