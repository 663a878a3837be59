/*
 * Converts between an enum argument's model item and its "EnumType.Member" expression. GetLiteral
 * reads a value back from an expression. SetExpression writes the property and builds a matching
 * expression model item. Enum text handling is delegated to IEnumService, and model item access to
 * ModelItemService.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Services.Interfaces;
using UiPath.Shared.Activities.Services;

namespace UiPath.Shared.Activities.Design.Services
{
	internal class EnumModelItemService
	{
		private readonly IEnumService _enumService;
		private readonly ModelItemService _modelItemService;

		public EnumModelItemService(IEnumService enumService, ModelItemService modelItemService = null)
		{
			_enumService = enumService;
			_modelItemService = modelItemService;
		}

		public object GetLiteral(Type enumType, ModelItem expressionModelItem)
		{
			// With EnumService, expression text "Mode.Fast" for a member Fast = 1 yields 1; text
			// that does not parse falls through.
			if (_enumService.ParseExpression(enumType, _modelItemService.GetExpressionText(expressionModelItem)) is int value)
				return value;

			var literalValue = _modelItemService.GetLiteralValue(expressionModelItem);
			if (literalValue != null)
				return literalValue;

			// When neither the expression nor a literal gives a value, the result is null.
			return default;
		}

		public void SetExpression(Type enumType, ModelItem value, ModelProperty modelProperty, EditingContext editingContext,
			ref ModelItem expression)
		{
			// A literal such as 1 is turned into text like "Mode.Fast" and wrapped in a new
			// argument model item, so the expression shows the member name rather than the number.
			var literalValue = _modelItemService.GetLiteralValue(value);
			if (literalValue != null)
			{
				var inferredExpressionText = _enumService.GetExpressionTextFromLiteral(enumType, literalValue);
				expression = CreateValueModelItem(inferredExpressionText, enumType, editingContext);
				modelProperty?.SetValue(value);
			}
			else
			{
				// Without a literal, the model item returned by setting the property becomes the
				// expression.
				expression = modelProperty.SetValue(value);
			}
		}

		private static ModelItem CreateValueModelItem(string expressionText, Type argumentType, EditingContext editingContext)
		{
			// Without an editing context no model item can be created, so the result is null.
			if (editingContext == null)
				return null;

			// Anything other than an InArgument from the factory also yields null.
			if (ArgumentFactoryHelper.CreateValueArgumentWithReflection(expressionText, argumentType) is InArgument arg)
				return ModelFactory.CreateItem(editingContext, arg);

			return null;
		}
	}
}
