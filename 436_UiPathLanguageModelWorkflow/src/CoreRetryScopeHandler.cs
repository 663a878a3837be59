/*
 * Rewrites a RetryScope model in place when its Condition is a bare expression. The condition
 * becomes an object whose Handler list holds one CheckTrue activity with that expression as its
 * Expression parameter. Every model, changed or not, then goes on to the next handler in the
 * chain.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

internal class CoreRetryScopeHandler : IActivityModelHandler, ICoreRetryScopeHandler
{
    /// <summary>
    /// Write-only from outside; the chain stops at a handler whose NextHandler is null.
    /// </summary>
    public IActivityModelHandler NextHandler { private get; set; }

    private readonly ITypeNameResolver _typeNameResolver;

    public CoreRetryScopeHandler(ITypeNameResolver typeNameResolver)
    {
        _typeNameResolver = typeNameResolver;
    }

    public async Task Handle(ActivityModel model, WorkflowDeserializerContext context, TypeInferrerResult result)
    {
        // Matched on the exact type string. Other models, and RetryScope models with no Condition,
        // pass through untouched.
        if (model.Type == "UiPath.Core.Activities.RetryScope" && model.Params.TryGetValue("Condition", out ParameterModel? conditionParamModel))
        {
            // Conditions that are not an ExpressionModel, such as one already rewritten into an
            // object, are left as they are.
            if (conditionParamModel is ExpressionModel conditionExpressionModel)
            {
                var conditionModel = new ActivityModel()
                {
                    Type = "UiPath.Core.Activities.CheckTrue",
                    Params = new Dictionary<string, ParameterModel>
                            {
                                {"Expression", conditionExpressionModel }
                            }
                };

                var newConditionParamModel = ObjectModel.From(
                    ("Handler", ParameterListModel.From(conditionModel))
                );

                model.Params["Condition"] = newConditionParamModel;
            }
        }

        if (NextHandler != null)
        {
            await NextHandler.Handle(model, context, result);
        }
    }
}
