/*
 * Offers the PowerPoint application scope itself as a card symbol of type
 * IPresentationQuickHandle.
 */
using System;
using System.Activities;
using UiPath.Shared.Activities.Design.Business;
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;

namespace UiPath.Presentations.Activities.Design.Descriptors
{
    internal class PowerPointApplicationScopeAssistant : BaseExpressionAssistant
    {
        /// <summary>
        /// Reads the scope's Body argument name, which GetSymbol returns as the symbol text.
        /// </summary>
        private readonly PowerPointScope _cardScope = new();
        /// <summary>
        /// Has no initializer, so it stays null.
        /// </summary>
        public override string LinkPropertyName { get; }
        public override string IconBrushUri { get; } = Services.PresentationsIconsMapper.PowerPointCardIcon;
        public override string Category { get; } = "Generic/Card";
        public override Type SymbolType { get; } = typeof(IPresentationQuickHandle);

        public override string GetSymbol(object context, Type type)
        {
            // Unlike CanOpen, this checks only the context type, not the requested type.
            if (context is PowerPointApplicationScope powerPointApplicationScope)
                return _cardScope.GetVariableName(powerPointApplicationScope);

            return null;
        }

        /// <summary>
        /// Both the compatibility rule for the requested type and the scope context must hold.
        /// </summary>
        public override bool CanOpen(object context, Type type) =>
            PowerPointTypesCompatibilityRules.IsTypeCompatibleWithPowerPoint(type) && context is PowerPointApplicationScope;

        public override bool CanOpen(Dictionary<string, object> dictionaryContext) =>
            CanOpen(dictionaryContext.GetValueOrDefault(AutoCompleteService.ContextKeys.DataSource),
                dictionaryContext.GetValueOrDefault("InnerPropertyType") as Type);
    }
}
