/*
 * Wraps a Visual Basic expression, given as text, in a workflow input argument, either for a type
 * known at compile time or for one chosen at run time.
 */
using System;
using System.Activities;
using Microsoft.VisualBasic.Activities;

namespace UiPath.Shared.Activities.Design.Utils
{
	internal static class ArgumentHelper
	{
		public static InArgument<T> CreateInArgument<T>(string expression)
		{
			// The cast holds because the other overload creates the argument for the same type.
			return (InArgument<T>)CreateInArgument(typeof(T), expression);
		}

		public static InArgument CreateInArgument(Type type, string expression)
		{
			InArgument inArgument = (InArgument)Argument.Create(type, ArgumentDirection.In);
			// The expression is closed over the argument's own type, so its result type matches
			// the argument.
			Type type2 = typeof(VisualBasicValue<>).MakeGenericType(type);
			inArgument.Expression = (Activator.CreateInstance(type2, expression) as ActivityWithResult);
			return inArgument;
		}
	}
}
