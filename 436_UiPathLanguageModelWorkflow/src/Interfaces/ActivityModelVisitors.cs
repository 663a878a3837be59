using System.Activities;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>The built-in visitors that the serializer's composite visitor runs.</summary>
internal interface IDynamicActivityVisitor : IActivityModelVisitor
{
}

internal interface IJitGenericArgVisitor : IActivityModelVisitor
{
}

internal interface IEnhancedActivityVisitor : IActivityModelVisitor
{
}

internal interface IMultipleAssignVisitor : IActivityModelVisitor
{
}

/// <summary>Visitors that rewrite the model of one kind of container activity.</summary>
internal interface IFlowchartVisitor
{
    Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context);
}

internal interface IStateMachineVisitor
{
    Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context);
}

internal interface ISequenceXVisitor
{
    Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context);
}

internal interface ILiteralTruncationVisitor
{
    Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context);
}
