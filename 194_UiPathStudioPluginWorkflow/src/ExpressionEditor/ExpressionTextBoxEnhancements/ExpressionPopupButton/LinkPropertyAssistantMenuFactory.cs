/*
 * Builds expression-editor menu items and autocomplete options from an expression assistant. The
 * assistant is found by walking up from the target property's parent through its ancestors,
 * keeping the first one in a subclass's categories that agrees to display at that distance. From
 * the assistant it builds a LinkPropertyItemTag. To do so it tokenizes the source activity's
 * linked property into a variable name, and resolves that variable's data through the business
 * extensions service or, failing that, the workbook service. GetMenuItemContext later reads this
 * tag back from the chosen menu item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Activities.Api;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    /// <summary>
    /// This class is the base of other classes that create menu items based on a linked property.
    /// </summary>
    public abstract class LinkPropertyAssistantMenuFactory : AssistantMenuFactory
    {
        protected LinkPropertyAssistantMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
        }

        /// <summary>
        /// Yields at most one item. It yields nothing when no ancestor supplies a matching
        /// assistant, or when CreateAssistantMenuItemWithDirectMatchCheck returns null.
        /// </summary>
        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            var assistant = FindSuitableAssistantAndCreateItem();
            if (assistant == null)
            {
                yield break;
            }

            var assistantMenuItem = CreateAssistantMenuItemWithDirectMatchCheck(assistant);

            if (assistantMenuItem != null)
            {
                yield return assistantMenuItem;
            }
        }

        /// <summary>
        /// variableName restricts the walk to assistants whose Symbol equals it. A null result from
        /// the options builder is turned into an empty sequence.
        /// </summary>
        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            var assistant = FindSuitableAssistantAndCreateItem(variableName);
            if (assistant == null)
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            var options = CreateAutoCompleteOptionsFromAssistant(assistant, memberName, memberArgument);

            return options ?? Enumerable.Empty<AutoCompleteOption>();
        }

        /// <summary>
        /// The tag here is the object made by CreateMenuItemTagFromAssistant. Without one, the
        /// freshly constructed context is returned as is, and Success is never set to true.
        /// </summary>
        protected override AssistantMenuFactory.MenuItemContext GetMenuItemContext(NestedMenuItem nestedMenuItem)
        {
            var result = new AssistantMenuFactory.MenuItemContext();

            // individual models might store own data inside the menu item's Tag.
            // if they have no data we return default data rather than trying to cast null
            LinkPropertyItemTag linkPropertyItemTag = nestedMenuItem.Tag as LinkPropertyItemTag;
            if (linkPropertyItemTag == null)
            {
                return result;
            }

            // The type and name come from the assistant's symbol, not from the variable name
            // resolved from the linked property.
            result.VariableType = linkPropertyItemTag.Assistant.SymbolType;
            result.VariableName = linkPropertyItemTag.Assistant.Symbol;
            result.Data = linkPropertyItemTag.Data;
            result.Success = true;

            return result;
        }

        /// <summary>
        /// Throws NotSupportedException when the assistant has no source card or its category is
        /// not one of GetAssistantCategories. It returns null when the linked property tokenizes
        /// but its first token gives a blank name.
        /// </summary>
        protected override object CreateMenuItemTagFromAssistant(ExpressionAssistant assistant)
        {
            var iteratorItem = assistant.SourceCard;
            if (iteratorItem == null)
            {
                throw new NotSupportedException("Assistant must have a source activity");
            }

            if (!GetAssistantCategories().Contains(assistant.Category))
            {
                throw new NotSupportedException("Unsupported assistant category " + assistant.Category);
            }

            // This expression is null when the assistant names no link property or the source
            // activity lacks it. In that case variableName and expressionType stay null for the
            // lookups below.
            var linkPropertyExpression = GetLinkPropertyExpression(iteratorItem, assistant, out var linkProperty);
            string variableName = null;
            Type expressionType = null;
            if (linkPropertyExpression != null)
            {
                var linkToken = linkPropertyExpression.GetTokens()?.FirstOrDefault();
                variableName = linkToken?.StringRepresentation;
                expressionType = linkToken?.ExpressionType;

                if(string.IsNullOrWhiteSpace(variableName))
                    return null;
            }

            // A second query on the target property's parent, with the token's type and false as
            // the last argument (the ancestor walk passes true). It picks the assistant whose
            // source variable name equals variableName and takes its source card's current value
            // as the data.
            var data = this.Services.BusinessExtensionsService.GetExpressionAssistants(Context.TargetProperty.Parent, Context.TargetProperty, expressionType, false)
                .FirstOrDefault(a => variableName == a.GetSourceVariableName())
                ?.SourceCard?.GetCurrentValue();

            if (data == null)
            {
                // Fallback lookup: the variable is resolved as a workbook against the source
                // activity's root model item, and its dictionary form becomes the data.
                var workspaceVar = this.Services.WorkbookService.TryGetVariableWorkbook(variableName, iteratorItem.GetRootModelItem());
                if (workspaceVar != null)
                {
                    data = workspaceVar.ToDictionary();
                }
            }

            var tag = new LinkPropertyItemTag
            {
                Data = CreateContextFromDataSource(data),
                Assistant = assistant,
                VariableName = variableName
            };

            // These entries are written after CreateContextFromDataSource builds the dictionary,
            // so they are present whatever the data source produced.
            tag.Data[AutoCompleteService.ContextKeys.SelectionExpression] = linkPropertyExpression;
            // this is a reference to the current property in the activitiy where the property menu has been called from
            tag.Data["ModelPropertyKey"] = Context.TargetProperty;
            if (assistant.LinkProperty2Name != null)
            {
                // Stores the computed value of the second linked property on the source activity.
                // It is null when that property lookup returns null.
                tag.Data[AutoCompleteService.ContextKeys.SecondaryLinkedPropertyValue] = iteratorItem.Properties[assistant.LinkProperty2Name]?.ComputedValue;
            }

            return tag;
        }

        /// <summary>
        /// The tag is rebuilt on every call. If it comes back null because of a blank variable
        /// name, the provider receives null data. Only the first provider registered for the symbol
        /// type is asked.
        /// </summary>
        protected override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptionsFromAssistant(ExpressionAssistant assistant, string memberName, string memberArgument)
        {
            var entry = CreateMenuItemTagFromAssistant(assistant) as LinkPropertyItemTag;
            var provider = this.Services.ExpressionService.GetAutoCompleteProvidersFor(assistant.SymbolType).FirstOrDefault();
            if (provider == null)
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            return provider.GetOptions(assistant.SymbolType, entry?.Data);
        }

        /// <summary>
        /// Lazily walks from the target property's parent up to the root, so FirstOrDefault stops
        /// querying at the first hit. Distance is 0 for the direct parent and grows by one per
        /// level, so a grandparent is distance 1.
        /// </summary>
        protected IEnumerable<ExpressionAssistant> FindAllSuitableAssistantAndCreateItem(string symbol = null)
        {
            var parent = Context.TargetProperty.Parent;

            var currentDistance = 0;
            while (parent != null)
            {
                var entry = TryGetExpressionAssistant(symbol, parent, currentDistance);

                if (entry != null)
                {
                    yield return entry;
                }

                parent = parent.Parent;
                currentDistance++;
            }
        }

        /// <summary>
        /// Any exception from the lookup or the distance check is traced and swallowed, and null is
        /// returned. This lets one failing ancestor be skipped without ending the walk.
        /// </summary>
        private ExpressionAssistant TryGetExpressionAssistant(string symbol, ModelItem parent, int currentDistance)
        {
            try
            {
                var categories = GetAssistantCategories();
                var assistant = GetExpressionAssistant(symbol, parent, categories);
                if (assistant != null && assistant.ShouldDisplayForDistanceToLinkedProperty(currentDistance))
                {
                    return assistant;
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return default;
        }

        private ExpressionAssistant FindSuitableAssistantAndCreateItem(string symbol = null)
        {
            return FindAllSuitableAssistantAndCreateItem(symbol).FirstOrDefault();
        }

        /// <summary>
        /// With a null symbol, any assistant in the given categories qualifies. A null collection
        /// from the service yields null rather than throwing.
        /// </summary>
        private ExpressionAssistant GetExpressionAssistant(string symbol, ModelItem parent, IEnumerable<string> categories)
        {
            var expressionAssistants = this.Services.BusinessExtensionsService.GetExpressionAssistants(parent, Context.TargetProperty, ContextTargetType, true);
            return expressionAssistants?.FirstOrDefault(a => categories.Contains(a.Category) && (symbol == null || symbol == a.Symbol));
        }

        /// <summary>
        /// Tokenizes the linked property's expression string against the variables in scope on its
        /// owning item, passing the expression type's assembly-qualified name. linkProperty is set
        /// as soon as it is found.
        /// </summary>
        private UiPathExpression GetLinkPropertyExpression(ModelItem iteratorItem, ExpressionAssistant assistant, out ModelProperty linkProperty)
        {
            linkProperty = null;
            if (assistant.LinkPropertyName == null)
            {
                return null;
            }

            linkProperty = iteratorItem.Properties[assistant.LinkPropertyName];
            if (linkProperty == null)
            {
                return null;
            }

            var linkPropertyValue = linkProperty.GetExpressionString();
            var variables = linkProperty.Parent.GetInScopeVariableContext();

            return this.Services.ExpressionService.GetTokenizedExpression(linkPropertyValue, variables, linkProperty.GetExpressionType()?.AssemblyQualifiedName);
        }
    }
}
