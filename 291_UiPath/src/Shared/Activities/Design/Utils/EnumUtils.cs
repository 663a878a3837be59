/*
 * Provides a factory for a function that, given an activity and one of its enum-typed properties,
 * returns the property's expression model item. The function reads the enum type and the current
 * value, then lets EnumModelItemService write the value back and build the expression. One
 * ModelItemService instance is shared by every call.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Activities.Design.Services;
using UiPath.Shared.Activities.Design.Services.Interfaces;

namespace UiPath.Shared.Activities.Design.Utils
{
	public static class EnumUtils
	{
		private static readonly ModelItemService ModelItemService = new ModelItemService();
		public static Func<ModelItem, ModelProperty, ModelItem> GetExpression(IEnumService enumService)
		{
			return (ownerActivity, property) =>
			{
				// The generic argument type is the enum type the expression is built for.
				var genericArgumentType = ModelItemService.GetGenericArgumentType(property);
				var value = ModelItemService.GetPropertyByName(ownerActivity, property.Name)?.Value;
				var expression = value;

				var enumModelItemService = new EnumModelItemService(enumService, ModelItemService);
				// This also sets the property's value, so calling the returned function changes
				// the model.
				enumModelItemService.SetExpression(genericArgumentType, value, property, ownerActivity.GetEditingContext(), ref expression);
				return expression;
			};
		}
	}
}
