/*
 * Turns workflow argument declarations into WorkflowArgumentInfo records and compares their
 * signatures. The three EnumerateArguments overloads pass keyed collections and designer model
 * items on to the overload for plain properties. That overload keeps only Argument-typed
 * properties and reads their name, element type, direction, required flag, default value and
 * annotation. A null input gives an empty sequence at each level. The signature helpers match
 * arguments by name, direction and type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Project;
using System.Activities;
using System.Activities.Presentation.Annotations;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public static class WorkflowArgumentInfoExtensions
    {
        private static readonly Type InArgumentType = typeof(InArgument);
        private static readonly Type OutArgumentType = typeof(OutArgument);
        private static readonly Type InOutArgumentType = typeof(InOutArgument);

        /// <summary>
        /// The checks run in the order In, Out, InOut, and a type matching none of them, such as
        /// the non-generic Argument base, falls back to In.
        /// </summary>
        public static ArgumentDirection DirectionFromType(Type argumentType)
        {
            if (InArgumentType.IsAssignableFrom(argumentType))
                return ArgumentDirection.In;

            if (OutArgumentType.IsAssignableFrom(argumentType))
                return ArgumentDirection.Out;

            if (InOutArgumentType.IsAssignableFrom(argumentType))
                return ArgumentDirection.InOut;

            return ArgumentDirection.In;
        }

        public static IEnumerable<WorkflowArgumentInfo> EnumerateArguments(this KeyedCollection<string, DynamicActivityProperty> properties)
        {
            if (properties == null) return Enumerable.Empty<WorkflowArgumentInfo>();

            return properties.AsEnumerable().EnumerateArguments();
        }

        public static IEnumerable<WorkflowArgumentInfo> EnumerateArguments(this IEnumerable<ModelItem> properties)
        {
            if (properties == null) return Enumerable.Empty<WorkflowArgumentInfo>();

            return properties.Select(p => p.GetCurrentValue() as DynamicActivityProperty).EnumerateArguments();
        }

        public static IEnumerable<WorkflowArgumentInfo> EnumerateArguments(this IEnumerable<DynamicActivityProperty> properties)
        {
            if (properties == null) return Enumerable.Empty<WorkflowArgumentInfo>();

            // Properties whose type is not an Argument type are dropped.
            return properties.Where(p => typeof(Argument).IsAssignableFrom(p.Type)).Select(argument =>
            {
                var result = (argument.Value as Argument)?.Expression;
                // A text expression reports its source text as the default value. Any other
                // expression falls back to its ToString, and an argument without an expression
                // gives null.
                var textExpression = ((argument.Value as Argument)?.Expression) as System.Activities.Expressions.ITextExpression;
                var defaultValueStringRepresentation = textExpression != null ? textExpression.ExpressionText : result?.ToString();

                return new WorkflowArgumentInfo
                {
                    Name = argument.Name,
                    Type = argument.Type.IsGenericType ? argument.Type.GetGenericArguments().Single().AssemblyQualifiedName : argument.Type.AssemblyQualifiedName,
                    Direction = DirectionFromType(argument.Type),
                    Required = argument.Attributes.OfType<RequiredArgumentAttribute>().Any(),
                    HasDefault = argument.Value != null,
                    DefaultValue = defaultValueStringRepresentation,
                    Annotation = Annotation.GetAnnotationText(argument)
                };
            });
        }

        public static bool HasArgumentWithDirection(this IEnumerable<WorkflowArgumentInfo> arguments, ArgumentDirection direction)
        {
            // A null list has no arguments, so the answer is false.
            if (arguments == null) return false;

            return arguments.Any(a => a.Direction == direction);
        }

        public static bool HasSignatureEquivalent(this IWorkflowArgumentInfo argument, Dictionary<string, WorkflowArgumentInfo> existingArguments)
        {
            // A name missing from the dictionary gives false, and a name that is present must also
            // match in direction and type.
            return existingArguments.TryGetValue(argument.Name, out WorkflowArgumentInfo existing) &&
                   existing.SignatureEquals(argument);
        }

        public static bool SignatureEquals(this WorkflowArgumentInfo argument, IWorkflowArgumentInfo other)
        {
            // Types are compared as strings, so the assembly-qualified names, including the
            // version details they carry, must match exactly.
            return argument.Name == other.Name &&
                   argument.Direction == other.Direction &&
                   argument.Type == other.Type;
        }
    }
}
