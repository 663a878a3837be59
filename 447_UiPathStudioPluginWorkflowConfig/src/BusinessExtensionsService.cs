using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The Business profile's card extensions, as the activities' packages describe them in the ActivityInfoAttribute
    /// that their designer metadata gives an activity: the scope assistant of a card or a for-each (the variable it hands
    /// its inner activities), a card's information for the data manager (its assistant's category, the name it gives),
    /// and the expression assistants of the scopes around a property (the symbol each can supply, innermost first).
    /// </summary>
    public class BusinessExtensionsService : IBusinessExtensionsService
    {
        private const string ActivityInfoAttribute = "UiPath.Shared.Activities.ActivityInfoAttribute";

        public IScopeAssistant GetScopeAssistant(ModelItem activity) => Create(activity, "ScopeAssistant") is object scope ? new ScopeAssistant(scope) : null;

        public BusinessCardInfo GetBusinessCardInfo(ModelItem card)
        {
            var info = Create(card, "CardInformationProvider");
            return info == null
                ? null
                : new BusinessCardInfo((Create(card, "ExpressionAssistant") as BaseExpressionAssistant)?.Category,
                    item => Invoke(info, "GetVariableName", item?.GetCurrentValue() as Activity) as string);
        }

        public Stack<ExpressionAssistant> GetAssistantStack(ModelProperty property, Type targetType)
            => new Stack<ExpressionAssistant>(GetExpressionAssistants(property?.Parent, property, targetType).Reverse());

        /// <summary>With includeAllTypes each assistant is asked for the type of its own symbol rather than the desired type.</summary>
        public IEnumerable<ExpressionAssistant> GetExpressionAssistants(ModelItem parent, ModelProperty property, Type desiredType, bool includeAllTypes = false)
        {
            for (var scope = parent; scope != null; scope = scope.Parent)
            {
                var assistant = Create(scope, "ExpressionAssistant") as BaseExpressionAssistant;
                var context = scope.GetCurrentValue();
                var type = includeAllTypes ? assistant?.SymbolType : desiredType;
                var symbol = assistant != null && type != null && assistant.CanOpen(context, type) ? assistant.GetSymbol(context, type) : null;
                if (symbol != null)
                {
                    yield return new ExpressionAssistant(assistant.Caption ?? symbol, symbol, assistant.SymbolType, assistant.Category, scope, FindArgument(scope, symbol),
                        assistant.LinkPropertyName, assistant.LinkProperty2Name, assistant.ScopeDepth > 0 ? assistant.ScopeDepth : 1, assistant.IconBrushUri);
                }
            }
        }

        /// <summary>A new instance of the type that the activity's ActivityInfoAttribute names in that property; null when it names none.</summary>
        private static object Create(ModelItem activity, string typeProperty)
        {
            var info = activity?.Attributes.Cast<Attribute>().FirstOrDefault(a => a.GetType().FullName == ActivityInfoAttribute);
            return info?.GetType().GetProperty(typeProperty)?.GetValue(info) is Type type ? Activator.CreateInstance(type, true) : null;
        }

        private static object Invoke(object target, string method, object argument) =>
            argument == null
                ? null
                : target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(argument))
                    ?.Invoke(target, new[] { argument });

        /// <summary>The argument (of one of the scope's delegates) or variable of the scope that has the name.</summary>
        private static ModelItem FindArgument(ModelItem scope, string name) =>
            scope.Properties.Where(p => p.Value?.GetCurrentValue() is ActivityDelegate).SelectMany(p => p.Value.Properties).Select(p => p.Value)
                .Concat(scope.Properties.Find("Variables")?.Collection ?? Enumerable.Empty<ModelItem>())
                .FirstOrDefault(item => item?.GetCurrentValue() is DelegateArgument argument && argument.Name == name
                    || item?.GetCurrentValue() is Variable variable && variable.Name == name);

        /// <summary>A package's scope (a card scope or a for-each scope), read by its members' names.</summary>
        private sealed class ScopeAssistant : IScopeAssistant
        {
            private readonly object _scope;

            public ScopeAssistant(object scope) => _scope = scope;

            public string DefaultVariableName => _scope.GetType().GetProperty(nameof(DefaultVariableName))?.GetValue(_scope) as string;

            public bool IsNameSet(ModelItem activity) => !string.IsNullOrEmpty(GetVariableName(activity));

            public string GetVariableName(ModelItem activity) => Invoke(_scope, nameof(GetVariableName), activity) as string;

            /// <summary>
            /// The name goes to the argument that the scope hands its body: the one at the scope's VariablePropertyPath
            /// when it gives one, else the first argument of its first delegate.
            /// </summary>
            public void SetName(ModelItem activity, string name)
            {
                var argument = _scope.GetType().GetProperty("VariablePropertyPath")?.GetValue(_scope) is string path
                    ? path.Split('.').Aggregate(activity, (item, part) => item?.Properties.Find(part)?.Value)
                    : activity.Properties.Select(p => p.Value).FirstOrDefault(v => v?.GetCurrentValue() is ActivityDelegate)?
                        .Properties.Select(p => p.Value).FirstOrDefault(v => v?.GetCurrentValue() is DelegateArgument);
                argument?.Properties.Find("Name")?.SetValue(name);
            }
        }
    }
}
