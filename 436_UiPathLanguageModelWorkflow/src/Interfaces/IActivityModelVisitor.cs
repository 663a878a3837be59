/*
 * Asynchronous visit of an activity and its model, with the serializer context and an optional
 * YAML model.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IActivityModelVisitor
{
    Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context, LMYamlModel? model = null);
}
