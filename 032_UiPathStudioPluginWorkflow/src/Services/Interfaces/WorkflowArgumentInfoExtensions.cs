/*
 * Converts workflow argument descriptions between representations. Argument direction is read from
 * the argument's runtime type. Dynamic activity properties, given directly or through designer
 * model items, become WorkflowArgumentInfoEx records. Argument info lists are copied into project
 * and entry-point input and output lists. Signatures are compared by name, direction and type
 * string.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Annotations;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Activities.Api.Locations;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
	public static class WorkflowArgumentInfoExtensions
	{
		private static readonly Type InArgumentType = typeof(InArgument);

		private static readonly Type OutArgumentType = typeof(OutArgument);

		private static readonly Type InOutArgumentType = typeof(InOutArgument);

		/// <summary>
		/// Checks In, then Out, then InOut. A type matching none of them, including a non-argument
		/// type, falls back to In.
		/// </summary>
		public static ArgumentDirection DirectionFromType(Type argumentType)
		{
			if (InArgumentType.IsAssignableFrom(argumentType))
			{
				return ArgumentDirection.In;
			}
			if (OutArgumentType.IsAssignableFrom(argumentType))
			{
				return ArgumentDirection.Out;
			}
			if (InOutArgumentType.IsAssignableFrom(argumentType))
			{
				return ArgumentDirection.InOut;
			}
			return ArgumentDirection.In;
		}

		/// <summary>
		/// TArg must be a closed generic argument type such as InArgument&lt;string&gt;, which
		/// yields Type System.String and Direction In. A non-generic TArg like InArgument has no
		/// generic arguments, so Single() throws.
		/// </summary>
		public static WorkflowArgumentInfo Create<TArg>(string name) where TArg : Argument
		{
			Type typeFromHandle = typeof(TArg);
			return new WorkflowArgumentInfo
			{
				Name = name,
				ArgumentType = typeFromHandle.AssemblyQualifiedName,
				Type = typeFromHandle.GetGenericArguments().Single().AssemblyQualifiedName,
				Direction = DirectionFromType(typeFromHandle)
			};
		}

		/// <summary>
		/// Null replaces the project's arguments with null rather than empty lists. Otherwise a
		/// fresh ProjectArguments replaces whatever was there before.
		/// </summary>
		public static void SetProjectArguments(this IWorkflowProject project, IEnumerable<WorkflowArgumentInfo> arguments)
		{
			if (arguments == null)
			{
				project.Arguments = null;
				return;
			}
			ProjectArguments projectArguments = new ProjectArguments
			{
				Input = new List<ProjectInArgument>(),
				Output = new List<ProjectOutArgument>()
			};
			FillArguments(projectArguments.Input, projectArguments.Output, arguments);
			project.Arguments = projectArguments;
		}

		/// <summary>
		/// Unlike SetProjectArguments, null leaves the entry point with emptied lists. The existing
		/// Input and Output lists are cleared in place, so both must already exist.
		/// </summary>
		public static void SetArguments(this EntryPoint entryPoint, IEnumerable<WorkflowArgumentInfo> arguments)
		{
			entryPoint.Input.Clear();
			entryPoint.Output.Clear();
			if (arguments != null)
			{
				FillArguments(entryPoint.Input, entryPoint.Output, arguments);
			}
		}

		public static IEnumerable<WorkflowArgumentInfoEx> EnumerateArguments(this KeyedCollection<string, DynamicActivityProperty> properties)
		{
			if (properties == null)
			{
				return Enumerable.Empty<WorkflowArgumentInfoEx>();
			}
			return properties.AsEnumerable().EnumerateArguments();
		}

		/// <summary>
		/// Designer model items are unwrapped to their current values and handed to the
		/// DynamicActivityProperty overload.
		/// </summary>
		public static IEnumerable<WorkflowArgumentInfoEx> EnumerateArguments(this IEnumerable<ModelItem> properties)
		{
			if (properties == null)
			{
				return Enumerable.Empty<WorkflowArgumentInfoEx>();
			}
			return properties.Select((ModelItem p) => p.GetCurrentValue() as DynamicActivityProperty).EnumerateArguments();
		}

		public static IEnumerable<WorkflowArgumentInfoEx> EnumerateArguments(this IEnumerable<DynamicActivityProperty> properties)
		{
			if (properties == null)
			{
				return Enumerable.Empty<WorkflowArgumentInfoEx>();
			}
			// Only properties whose type derives from Argument are kept. Any other dynamic
			// property is skipped.
			return Enumerable.Select(from p in properties
				where typeof(Argument).IsAssignableFrom(p.Type)
				select p, delegate(DynamicActivityProperty argument)
			{
				// The default text comes from the argument's expression. A text expression gives
				// its source text, any other expression gives its ToString(), and no expression
				// gives null.
				ActivityWithResult activityWithResult = (argument.Value as Argument)?.Expression;
				ITextExpression text = activityWithResult as ITextExpression;
				// A generic argument type such as OutArgument<int> yields Int32. A non-generic
				// type is kept as it is.
				Type type = (argument.Type.IsGenericType ? argument.Type.GetGenericArguments().Single() : argument.Type);
				// HasDefault is true whenever a value object is present, even if that value has no
				// expression.
				return new WorkflowArgumentInfoEx(new WorkflowArgumentInfo
				{
					Name = argument.Name,
					Type = type.AssemblyQualifiedName,
					Direction = DirectionFromType(argument.Type),
					Required = argument.Attributes.OfType<RequiredArgumentAttribute>().Any(),
					HasDefault = (argument.Value != null),
					DefaultValue = (text != null ? text.ExpressionText : activityWithResult?.ToString()),
					Annotation = Annotation.GetAnnotationText(argument),
					IsEnum = type.IsEnum
				}, type);
			});
		}

		/// <summary>
		/// A null list counts as having no argument of that direction.
		/// </summary>
		public static bool HasArgumentWithDirection(this IEnumerable<WorkflowArgumentInfo> arguments, ArgumentDirection direction)
		{
			if (arguments != null)
			{
				return arguments.Any((WorkflowArgumentInfo a) => a.Direction == direction);
			}
			return false;
		}

		/// <summary>
		/// Returns false when no existing argument has this name. Otherwise the stored serializable
		/// info is compared by SignatureEquals.
		/// </summary>
		public static bool HasSignatureEquivalent(this IWorkflowArgumentInfo argument, Dictionary<string, WorkflowArgumentInfoEx> existingArguments)
		{
			if (existingArguments.TryGetValue(argument.Name, out var value))
			{
				return value.SerializableInfo.SignatureEquals(argument);
			}
			return false;
		}

		public static bool HasSignatureEquivalent(this IWorkflowArgumentInfo argument, Dictionary<string, WorkflowArgumentInfo> existingArguments)
		{
			if (existingArguments.TryGetValue(argument.Name, out var value))
			{
				return value.SignatureEquals(argument);
			}
			return false;
		}

		/// <summary>
		/// Only name, direction and the type string take part in the comparison. Required, default
		/// and annotation differences are ignored.
		/// </summary>
		public static bool SignatureEquals(this WorkflowArgumentInfo argument, IWorkflowArgumentInfo other)
		{
			if (argument.Name == other.Name && argument.Direction == other.Direction)
			{
				return argument.Type == other.Type;
			}
			return false;
		}

		/// <summary>
		/// The placeholder, if present, becomes a typed default expression. Visual Basic gets
		/// VisualBasicValue&lt;T&gt;, any other language gets CSharpValue&lt;T&gt;, where T is the
		/// argument type.
		/// </summary>
		public static ArgumentInfo ToArgumentInfo(this ArgumentInformation argument, ExpressionLanguage lang)
		{
			ArgumentInfo argumentInfo = new ArgumentInfo
			{
				Name = argument.Name,
				Type = argument.Type,
				Direction = argument.Direction,
				IsRequired = argument.IsRequired
			};
			if (argument.Placeholder != null)
			{
				object expression = Activator.CreateInstance(((lang == ExpressionLanguage.VisualBasic) ? typeof(VisualBasicValue<>) : typeof(CSharpValue<>)).MakeGenericType(argument.Type));
				((dynamic)expression).ExpressionText = argument.Placeholder;
				argumentInfo.Default = expression as ActivityWithResult;
			}
			return argumentInfo;
		}

		/// <summary>
		/// InOut arguments are added to both lists. Input entries carry Required and HasDefault,
		/// while output entries carry only name, display name, tooltip and type. Any other
		/// direction value is added to neither list.
		/// </summary>
		private static void FillArguments(List<ProjectInArgument> inArgs, List<ProjectOutArgument> outArgs, IEnumerable<WorkflowArgumentInfo> argumentsSource)
		{
			foreach (WorkflowArgumentInfo item in argumentsSource)
			{
				if (item.Direction == ArgumentDirection.In || item.Direction == ArgumentDirection.InOut)
				{
					ProjectInArgument item2 = new ProjectInArgument
					{
						Name = item.Name,
						DisplayName = item.DisplayName,
						Tooltip = item.Annotation,
						Type = item.Type,
						Required = item.Required,
						HasDefault = item.HasDefault
					};
					inArgs.Add(item2);
				}
				if (item.Direction == ArgumentDirection.Out || item.Direction == ArgumentDirection.InOut)
				{
					ProjectOutArgument item3 = new ProjectOutArgument
					{
						Name = item.Name,
						DisplayName = item.DisplayName,
						Tooltip = item.Annotation,
						Type = item.Type
					};
					outArgs.Add(item3);
				}
			}
		}
	}
}
