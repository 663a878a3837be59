/*
 * Handler-chain step that handles a System.Activities Assign model by inferring the type of the
 * variable named in To from the return type of the Value expression. The inferred type is written
 * into the scope that declares that variable. The async inference is blocked on with Wait before
 * forwarding to NextHandler, so later handlers see the updated scope; result is never set here.
 */
namespace UiPath.LanguageModel.Workflow.TypeInferrence;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

internal class SystemAssignHandler : IActivityModelHandler, ISystemAssignHandler
{
    private readonly IMetadataReferenceProvider _metadataProvider;
    private readonly DeserializationOptions _options;

    public IActivityModelHandler NextHandler { private get; set; }

    public SystemAssignHandler(IMetadataReferenceProvider metadataProvider, DeserializationOptions options)
    {
        _metadataProvider = metadataProvider;
        _options = options;
    }

    /// <summary>
    /// Handles the System.Assign activity.
    /// </summary>
    /// <param name="model">The activity parameters as a key-value pair dictionary.</param>
    /// <param name="context">The workflow generator context containing data about the workflow.</param>
    /// <param name="result">The activity type. </param>
    public void Handle(ActivityModel model, WorkflowGeneratorContext context, ref Type result)
    {
        if (model.Type == typeof(System.Activities.Statements.Assign).FullName)
        {
            // A missing DisplayName becomes an empty string in the error messages.
            InferToVariableTypeAsync(model.Params, model.DisplayName ?? "", context).Wait();
        }

        NextHandler?.Handle(model, context, ref result);
    }

    private async Task InferToVariableTypeAsync(IDictionary<string, ParameterModel> newParams, string targetActivityName, WorkflowGeneratorContext context)
    {
        var valueExpression = DeserializerUtils.GetPropertyExpressionFromParams(newParams, "Value");
        if (valueExpression is null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to get the Value property for {targetActivityName}.",
                _options.AbortOnParameterError,
                context.Errors);
            return;
        }
        // Both expressions are rewritten against the context so they match the variable names
        // stored in the scopes.
        valueExpression = DeserializerUtils.ReplaceVariableReferences(valueExpression, context);

        var toExpression = DeserializerUtils.GetPropertyExpressionFromParams(newParams, "To");
        if (toExpression is null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to get the To property for {targetActivityName}.",
                _options.AbortOnParameterError,
                context.Errors);
            return;
        }
        toExpression = DeserializerUtils.ReplaceVariableReferences(toExpression, context);

        // Don't override the type of "To" parameter if it has already been inferred and is not Object
        if (context.TryGetVariableType(toExpression, out var toType) &&
            !toType.Name.Contains("Object"))
        {
            return;
        }

        // This point is reached when the lookup failed or found an Object type; a failed lookup
        // leaves toType null and stops with an error, while Object falls through to inference.
        if (toType is null)
        {
            WorkflowUtils.ThrowOrAddError(
                $"Failed to get the assigned variable for {targetActivityName}.",
                _options.AbortOnParameterError,
                context.Errors);
            return;
        }

        // A null return leaves the variable's recorded type unchanged.
        var newToType = await DeserializerUtils.GetExpressionReturnTypeAsync(
            valueExpression,
            context,
            _options.AbortOnParameterError,
            _metadataProvider);

        if (newToType is not null)
        {
            // First throws if no scope holds the name; only the first scope containing it is
            // updated.
            var currentScope = context.Variables.First(scope => scope.ContainsKey(toExpression));
            currentScope[toExpression] = newToType;
        }
    }
}
