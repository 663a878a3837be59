/*
 * Handler-chain step that turns a generic UiPath Core Assign model into a System.Activities
 * Assign. When its type argument resolves, it records that type for the target variable and stamps
 * the To and Value parameters with closed OutArgument and InArgument type names. The model is then
 * always passed on to NextHandler, so later handlers see the rewritten Type string; result itself
 * is never set here.
 */
namespace UiPath.LanguageModel.Workflow.TypeInferrence;

using System.Activities;
using System.Activities.Statements;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

internal class CoreAssignHandler : IActivityModelHandler, ICoreAssignHandler
{
    private readonly ITypeNameResolver _typeNameResolver;

    public IActivityModelHandler NextHandler { private get; set; }

    public CoreAssignHandler(ITypeNameResolver typeNameResolver)
    {
        _typeNameResolver = typeNameResolver;
    }

    /// <summary>
    /// Handles the Assign activities
    /// </summary>
    /// <param name="model">The activity parameters as a key-value pair dictionary.</param>
    /// <param name="context">The workflow generator context containing data about the workflow.</param>
    /// <param name="result">The activity type </param>
    public void Handle(ActivityModel model, WorkflowGeneratorContext context, ref Type result)
    {
        // Both the prefix and a single generic argument are required; otherwise the model is left
        // untouched and only forwarded.
        if (model.Type.StartsWith("UiPath.Core.Activities.Assign") &&
            DeserializerUtils.HasSingleGenericArg(model.Type, out var genericTypeStr, out var genericArgTypeStr))
        {
            var toRef = DeserializerUtils.GetPropertyExpressionFromParams(model.Params, "To");
            if (toRef != null)
            {
                // The To expression is rewritten against the context before it is used as a key
                // into the scope dictionaries.
                toRef = DeserializerUtils.ReplaceVariableReferences(toRef, context);
                if (_typeNameResolver.TryFindType(genericArgTypeStr, context.NamespaceImports, out var modelType))
                {
                    // Scopes are searched in order and only the first one containing the name is
                    // updated; if none holds it, no variable type is recorded, but the parameters
                    // are still annotated.
                    var currentScope = context.Variables.FirstOrDefault(scope => scope.ContainsKey(toRef));
                    if (currentScope != null)
                    {
                        currentScope[toRef] = modelType;
                    }

                    AnnotateAssignProperties(model.Params, modelType);
                }
            }

            // Type is rewritten even when To is missing or the type argument doesn't resolve, so a
            // matching model always leaves as the System.Activities Assign.
            model.Type = typeof(Assign).FullName;
        }

        NextHandler?.Handle(model, context, ref result);
    }

    /// <summary>
    /// Replaces a string-literal parameter with an ExpressionModel carrying the same text, or sets
    /// __type on an existing expression; absent keys and other parameter kinds are left unchanged.
    /// To gets the name of OutArgument&lt;modelType&gt; and Value the name of
    /// InArgument&lt;modelType&gt;.
    /// </summary>
    private void AnnotateAssignProperties(IDictionary<string, ParameterModel> activityParams, Type modelType)
    {
        if (activityParams.TryGetValue("To", out var toParam))
        {
            var genericType = SerializerUtils.GetClosedGenericTypeName(typeof(OutArgument<>).MakeGenericType(modelType), false);
            if (toParam is StringLiteralModel literalParam)
            {
                activityParams["To"] = new ExpressionModel()
                {
                    Value = literalParam.Value,
                    __type = genericType,
                };
            }
            else if (toParam is ExpressionModel exprParam)
            {
                exprParam.__type = genericType;
            }
        }
        if (activityParams.TryGetValue("Value", out var valueParam))
        {
            var genericType = SerializerUtils.GetClosedGenericTypeName(typeof(InArgument<>).MakeGenericType(modelType), false);
            if (valueParam is StringLiteralModel literalParam)
            {
                activityParams["Value"] = new ExpressionModel()
                {
                    Value = literalParam.Value,
                    __type = genericType,
                };
            }
            else if (valueParam is ExpressionModel exprParam)
            {
                exprParam.__type = genericType;
            }
        }
    }
}
