/*
 * Collects settings through fluent With methods and turns them into a GenerateExpressionRequest in
 * Build. The prompt is split into plain text and embedded expression tokens. The request lists
 * only those variables whose names appear among those tokens, drawn from the variables and
 * arguments in the model item's scope and from global variables. The expected type comes from the
 * model item's type with argument wrappers removed. Type definitions for the selected variables'
 * types are added with a search depth of 2. Settings persist between calls, so Build can run again
 * after any one of them changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.LanguageModel.Workflow;
using UiPath.Project;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.Workflow.Shared.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using Type = System.Type;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;

internal class GenerateExpressionRequestBuilder : IGenerateExpressionRequestBuilder
{
    /// <summary>
    /// Generic wrappers that are peeled down to their first type argument when the expected type is
    /// worked out.
    /// </summary>
    private static readonly Type[] _typesToSimplify = new Type[]
    {
        typeof(ActivityForBindingArgument<>),
        typeof(InArgument<>),
        typeof(OutArgument<>),
        typeof(InOutArgument<>)
    };

    /// <summary>
    /// Empty until a non-null prompt is set, in which case no variable passes the filter in
    /// GetUsedVariables.
    /// </summary>
    private string[] _promptExpressions = Array.Empty<string>();

    private ExpressionLanguage _expressionLanguage;
    private List<GlobalVariableDefinition>? _globalVariables;
    private ModelItem? _modelItem;
    private string? _prompt;

    public IGenerateExpressionRequestBuilder WithGlobalVariables(List<GlobalVariableDefinition>? globalVariables)
    {
        _globalVariables = globalVariables;

        return this;
    }

    public IGenerateExpressionRequestBuilder WithExpressionLanguage(ExpressionLanguage expressionLanguage)
    {
        _expressionLanguage = expressionLanguage;

        return this;
    }

    public IGenerateExpressionRequestBuilder WithModelItem(ModelItem? modelItem)
    {
        _modelItem = modelItem;

        return this;
    }

    public IGenerateExpressionRequestBuilder WithPrompt(string? prompt)
    {
        // A null prompt leaves the earlier prompt text and expression tokens unchanged.
        if (prompt is null)
        {
            return this;
        }

        // The request text has its placeholders removed, while the raw strings of the expression
        // tokens are kept for matching variable names.
        _prompt = TextComposerExpressionParser.RemoveExpressionPlaceholders(prompt);
        _promptExpressions = TextComposerExpressionParser.SplitByExpressionPlaceholderValue(prompt)
            .Where(t => t.Type is TextComposerTokenType.Expression)
            .Select(t => t.RawString)
            .ToArray();

        return this;
    }

    public GenerateExpressionRequest Build()
    {
        // Materialized once because the list is used both as the variables and as the source of
        // the additional type definitions.
        var availableVariables = GetUsedVariables().ToArray();

        // UserRequest is null if WithPrompt was never called with a non-null prompt.
        return new GenerateExpressionRequest
        {
            UserRequest = _prompt!,
            ExpressionTypeDefinition = GetExpressionType().Name,
            ExpressionLanguage = GetExpressionLanguage(),
            AvailableVariables = availableVariables,
            AdditionalTypeDefinitions = GetAdditionalTypeDefinitions(availableVariables)
        };
    }

    private string GetExpressionLanguage()
    {
        // Any language other than Csharp is sent as "vbnet".
        if (_expressionLanguage != ExpressionLanguage.Csharp)
        {
            return "vbnet";
        }

        return "csharp";
    }

    /// <summary>
    /// Returns object for a null model item or a non-generic InArgument, unwraps generic types, and
    /// otherwise returns the item type itself.
    /// </summary>
    private Type GetExpressionType()
    {
        if (_modelItem is null)
        {
            return typeof(object);
        }

        if (_modelItem.ItemType == typeof(InArgument))
        {
            return typeof(object);
        }

        if (_modelItem.ItemType.IsGenericType)
        {
            return GetSimplifiedType(_modelItem.ItemType);
        }

        return _modelItem.ItemType;
    }

    /// <summary>
    /// Open generic definitions give object. A wrapper from the list is replaced by its first type
    /// argument, and this repeats while that argument is generic. For example,
    /// InArgument&lt;int&gt; gives int, and InArgument&lt;List&lt;string&gt;&gt; gives
    /// List&lt;string&gt;, because List&lt;&gt; is not in the list. Other generic types are
    /// returned as they are.
    /// </summary>
    private Type GetSimplifiedType(Type type)
    {
        if (type.IsGenericTypeDefinition)
        {
            return typeof(object);
        }

        var genericTypeDefinition = type.GetGenericTypeDefinition();

        if (_typesToSimplify.Contains(genericTypeDefinition))
        {
            var firstArgType = type.GetGenericArguments().FirstOrDefault() ?? typeof(object);

            if (firstArgType.IsGenericType)
            {
                return GetSimplifiedType(firstArgType);
            }

            // A non-generic InArgument nested inside a wrapper carries no type, so object is used.
            if (firstArgType == typeof(InArgument))
            {
                return typeof(object);
            }

            return firstArgType;
        }

        return type;
    }

    /// <summary>
    /// A variable is kept when a token equals its name or starts with its name followed by a dot.
    /// For example, the token "customer.Name" keeps "customer", while the token "cust" does not.
    /// Locals and globals with the same name are both kept.
    /// </summary>
    private ICollection<GenerateExpressionRequest.VariableInfo> GetUsedVariables()
    {
        var availableVariables = new List<GenerateExpressionRequest.VariableInfo>();

        var localVariablesAndArguments = GetLocalVariablesAndArguments();
        var globalVariables = GetGlobalVariables();

        availableVariables.AddRange(localVariablesAndArguments);
        availableVariables.AddRange(globalVariables);

        return availableVariables
            .Where(v => _promptExpressions.Contains(v.Name)
                        || _promptExpressions.Any(e => e.StartsWith(v.Name + ".")))
            .ToList();
    }

    private ICollection<GenerateExpressionRequest.VariableInfo> GetLocalVariablesAndArguments()
    {
        if (_modelItem is null)
        {
            return Array.Empty<GenerateExpressionRequest.VariableInfo>();
        }

        // A missing editing context or variables service gives an empty result instead of an
        // error.
        var variablesService = _modelItem
            .GetEditingContext()
            ?.Services
            ?.GetService<IAdvancedDocumentVariablesService>();

        if (variablesService is null)
        {
            return Array.Empty<GenerateExpressionRequest.VariableInfo>();
        }

        var localVariablesAndArguments = new List<GenerateExpressionRequest.VariableInfo>();

        // Each variable in scope is named through ModelItemHelper and typed with GetVariableType.
        var variablesInScope = variablesService
            .GetVariablesInScope(_modelItem, true)
            .Select(mi => new GenerateExpressionRequest.VariableInfo
            {
                Name = ModelItemHelper.GetVariableName(mi)!,
                Type = mi.GetVariableType()
            });

        // Only arguments whose current value is a DynamicActivityProperty are used. Their type is
        // the property type's first generic argument, so InArgument<string> gives string, and a
        // non-generic type gives object.
        var variableArguments = variablesService
            .GetArguments()
            .Select(arg => arg.GetCurrentValue() as DynamicActivityProperty)
            .Where(dap => dap is not null)
            .Select(model => new GenerateExpressionRequest.VariableInfo
            {
                Name = model!.Name,
                Type = model.Type.GetGenericArguments().FirstOrDefault() ?? typeof(object)
            });

        localVariablesAndArguments.AddRange(variablesInScope);
        localVariablesAndArguments.AddRange(variableArguments);

        return localVariablesAndArguments;
    }

    private ICollection<GenerateExpressionRequest.VariableInfo> GetGlobalVariables()
    {
        if (_globalVariables is null)
        {
            return Array.Empty<GenerateExpressionRequest.VariableInfo>();
        }

        // Globals are named by their access expression, so the prompt token must match that
        // expression. Their type is loaded by Type.GetType and falls back to object when it cannot
        // be resolved.
        return _globalVariables
            .Select(gv => new GenerateExpressionRequest.VariableInfo
            {
                Name = gv.AccessExpression,
                Type = Type.GetType(gv.TypeFullyQualifiedName) ?? typeof(object)
            })
            .ToArray();
    }

    /// <summary>
    /// Builds one text of type definitions for all the variable types, following nested types to a
    /// depth of 2.
    /// </summary>
    private static string GetAdditionalTypeDefinitions(GenerateExpressionRequest.VariableInfo[] availableVariables)
    {
        var types = availableVariables.Select(v => v.Type).ToArray();

        return new TypeDefinitionBuilder()
            .WithTypes(types)
            .WithMaxDfsDepths(2)
            .Build();
    }
}
