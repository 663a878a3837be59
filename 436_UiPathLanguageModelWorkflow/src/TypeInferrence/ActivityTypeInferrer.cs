namespace UiPath.LanguageModel.Workflow.TypeInferrence;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

/// <summary>
/// Runs the handler chain once; each handler passes the model on, and whatever type the chain
/// leaves in result is returned, possibly null.
/// </summary>
internal class ActivityTypeInferrer : IActivityTypeInferrer
{
    private readonly IActivityModelHandler InitialHandler;


    public ActivityTypeInferrer(IActivityModelHandler initialActivityModelHandler)
    {
        InitialHandler = initialActivityModelHandler;
    }

    /// <summary>
    /// Evaluates the type of an activity.
    /// </summary>
    /// <param name="model">The activity parameters as a key-value pair dictionary.</param>
    /// <param name="context">The workflow generator context containing data about the workflow.</param>
    /// <returns>The activity type.</returns>
    public async Task<Type> TryInferTypeAsync(ActivityModel model, WorkflowGeneratorContext context)
    {
        // Stays null when there is no initial handler or no handler sets it. The method has no
        // await, so it completes synchronously.
        Type result = null;
        InitialHandler?.Handle(model, context, ref result);
        return result;
    }
}
