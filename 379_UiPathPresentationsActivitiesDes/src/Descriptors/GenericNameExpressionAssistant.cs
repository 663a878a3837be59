/*
 * Base for assistants that offer an activity's link property name as a symbol. GetSymbol returns
 * LinkPropertyName only when two checks pass. First, the context's exact runtime type must equal
 * AssociatedType, so derived types do not match. Second, the requested type must be in
 * SupportedPropertyTypes, which by default holds only string. The dictionary overload reads the
 * data source and "InnerPropertyType" entries; a missing entry gives null, so nothing opens.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Presentations.Activities.Design.Descriptors
{
    internal abstract class GenericNameExpressionAssistant : BaseExpressionAssistant
    {
        protected abstract Type AssociatedType { get; }
        public override string Category { get; } = "Generic/Name";
        protected virtual List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string) };

        public override string GetSymbol(object context, Type type)
        {
            if (context?.GetType() == AssociatedType && SupportedPropertyTypes.Contains(type))
                return LinkPropertyName;

            return null;
        }

        public override bool CanOpen(object context, Type type) => GetSymbol(context, type) != null;

        public override bool CanOpen(Dictionary<string, object> dictionaryContext) =>
            CanOpen(dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.DataSource),
                dictionaryContext.GetValueOrDefault("InnerPropertyType") as Type);
    }
}
