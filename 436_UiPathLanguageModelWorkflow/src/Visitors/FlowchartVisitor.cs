/*
 * Turns a workflow Flowchart into an activity model whose "steps" parameter holds one model per
 * flow node. Nodes are first ordered by FlowchartNodesSorter. Each node then gets an id built from
 * this flowchart's index in the context and its position in that order, so steps can point at one
 * another by id. The flowchart's own variables sit on the context's scope stack while its nodes
 * are visited. Each node is dispatched by type to a step, decision or switch model: step actions
 * go through a serializer from the factory, and conditions and switch expressions go through
 * SerializerUtils.
 */
using System.Activities;
using System.Activities.Presentation.View;
using System.Activities.Statements;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class FlowchartVisitor : IFlowchartVisitor
{
    /// <summary>
    /// Filled with the flowchart index and the node's zero-based position in sorted order, so
    /// flowchart 2's third node becomes "Flowchart2_Step2".
    /// </summary>
    internal const string FlowchartNode_Id_Format = "Flowchart{0}_Step{1}";

    /// <summary>
    /// A factory rather than an instance: each step action is serialized by a serializer obtained
    /// from a new call.
    /// </summary>
    private readonly Func<IActivitySerializer> _activitySerializerFactory;
    private readonly SerializationOptions _serializationOptions;
    private readonly ICodeConverterService _codeConverterService;

    public FlowchartVisitor(Func<IActivitySerializer> activitySerializerFactory, SerializationOptions serializationOptions, ICodeConverterService codeConverterService)
    {
        this._activitySerializerFactory = activitySerializerFactory;
        this._serializationOptions = serializationOptions;
        this._codeConverterService = codeConverterService;
    }

    public async Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context)
    {
        if (activity is not Flowchart flowchart)
        {
            return;
        }

        // Taken once per flowchart, before any node is visited, so every id below shares this
        // index.
        int currentFlowchartId = context.GetNextFlowchartIndex();

        var sortedNodes = FlowchartNodesSorter.Run(flowchart);

        // Every id is assigned before any model is built, so references to nodes later in the
        // order already resolve. A node the sorter did not return has no entry here.
        var flowNodesIdsDictionary = sortedNodes
            .Select((node, nodeIndex) => new
            {
                node,
                nodeIndex
            })
            .ToDictionary(p => p.node, p => string.Format(FlowchartNode_Id_Format, currentFlowchartId, p.nodeIndex));

        var flowchartVariables = WorkflowUtils.CollectScopeActivityVariables(activity);

        // The push and the pop below use the same emptiness test, which keeps the scope stack
        // balanced.
        if (!flowchartVariables.IsEmpty)
            context.ScopedVariables.Push(flowchartVariables);

        List<ParameterModel> stepsModels = [];

        foreach (var flowNode in sortedNodes)
        {
            var flowNodeModel = await VisitAsync(flowNode, context, flowNodesIdsDictionary);

            // Each returned node model is cast to ParameterModel so it can go into the list; a
            // model of another type would raise InvalidCastException here.
            stepsModels.Add((ParameterModel)flowNodeModel);
        }

        if (!flowchartVariables.IsEmpty)
            context.ScopedVariables.TryPop(out _);

        activityModel.Params = new Dictionary<string, ParameterModel>
        {
            { "steps",  ParameterListModel.From(stepsModels.ToArray()) }
        };
    }

    public async Task<IFlowNodeModel> VisitAsync(FlowNode flowNode, LMYamlSerializerContext context, Dictionary<FlowNode, string> flowNodesIdsDictionary)
    {
        // FlowSwitch<T> cannot be matched without knowing T, so the generic definition is compared
        // instead. The dynamic cast then binds VisitFlowSwitchAsync<T> to the runtime T.
        return flowNode switch
        {
            FlowStep flowStep => await VisitFlowStepAsync(flowStep, context, flowNodesIdsDictionary),
            FlowDecision flowDecision => await VisitFlowDecisionAsync(flowDecision, context, flowNodesIdsDictionary),
            _ when (flowNode.GetType().IsGenericType && typeof(FlowSwitch<>) == flowNode.GetType().GetGenericTypeDefinition()) => await VisitFlowSwitchAsync((dynamic)flowNode, context, flowNodesIdsDictionary),
            _ => throw new InvalidOperationException($"Unknown FlowNode type met in the YAML Serializer."),
        };
    }

    private async Task<FlowStepModel> VisitFlowStepAsync(FlowStep flowStep, LMYamlSerializerContext context, Dictionary<FlowNode, string> flowNodesIdsDictionary)
    {
        var actionModel = await _activitySerializerFactory()
            .SerializeActivityAsync(flowStep.Action, context);

        // The step's own id must exist. Next is null when the step has no successor or its
        // successor has no id.
        var flowStepModel = new FlowStepModel()
        {
            Thought = flowStep.Action.DisplayName,
            Reference = GetReferenceOrThrow(flowNodesIdsDictionary, flowStep),
            Next = GetReference(flowNodesIdsDictionary, flowStep.Next),
            Actions = actionModel,
        };

        return flowStepModel;
    }

    private async Task<FlowDecisionModel> VisitFlowDecisionAsync(FlowDecision flowDecision, LMYamlSerializerContext context, Dictionary<FlowNode, string> flowNodesIdsDictionary)
    {
        var flowDecisionModel = new FlowDecisionModel
        {
            Thought = flowDecision.DisplayName,
            Reference = GetReferenceOrThrow(flowNodesIdsDictionary, flowDecision),
        };

        // With no condition, the model's Condition is simply left unset.
        if (flowDecision.Condition is not null)
        {
            IValueParameterModel conditionParameterModel = await GetValueParameterModel(flowDecision.Condition, context);
            flowDecisionModel.Condition = new ExpressionModel { Value = conditionParameterModel.Value };
        }

        // Labels come from designer view state. A missing state, a missing key or a non-string
        // value each give a null label.
        var viewState = WorkflowViewStateService.GetViewState(flowDecision);
        flowDecisionModel.TrueLabel = viewState is not null && viewState.TryGetValue("TrueLabel", out var trueLabel) ? trueLabel as string : null;
        flowDecisionModel.FalseLabel = viewState is not null && viewState.TryGetValue("FalseLabel", out var falseLabel) ? falseLabel as string : null;

        flowDecisionModel.TrueNext = GetReference(flowNodesIdsDictionary, flowDecision.True);
        flowDecisionModel.FalseNext = GetReference(flowNodesIdsDictionary, flowDecision.False);

        return flowDecisionModel;
    }

    private async Task<FlowSwitchModel> VisitFlowSwitchAsync<T>(FlowSwitch<T> flowSwitch, LMYamlSerializerContext context, Dictionary<FlowNode, string> flowNodesIdsDictionary)
    {
        // Keys are stored as strings. Null keys and cases with no target are skipped, and indexer
        // assignment lets an equal key overwrite an earlier one instead of throwing.
        Dictionary<StringLiteralModel, string> cases = [];
        foreach (var p in flowSwitch.Cases)
        {
            T key = p.Key;
            string? keyString = key?.ToString();

            if (keyString is not null && p.Value is not null)
            {
                StringLiteralModel keyModel = new StringLiteralModel { Value = keyString };
                cases[keyModel] = GetReferenceOrThrow(flowNodesIdsDictionary, p.Value);
            }
        }

        var flowSwitchModel = new FlowSwitchModel()
        {
            Thought = flowSwitch.DisplayName,
            Reference = GetReferenceOrThrow(flowNodesIdsDictionary, flowSwitch),
            Type = SerializerUtils.GetClosedGenericTypeName(flowSwitch.GetType(), false)!,
            Cases = cases,
            DefaultNext = GetReference(flowNodesIdsDictionary, flowSwitch.Default),
        };

        if (flowSwitch.Expression is not null)
        {
            IValueParameterModel expressionParameterModel = await GetValueParameterModel(flowSwitch.Expression, context);
            flowSwitchModel.Expression = new ExpressionModel { Value = expressionParameterModel.Value };
        }

        return flowSwitchModel;
    }

    /// <summary>
    /// Used where a missing id means the id map is inconsistent: a node's own id and switch case
    /// targets. Optional successors use GetReference instead.
    /// </summary>
    private static string GetReferenceOrThrow(
        Dictionary<FlowNode, string> flowNodesIdsDictionary,
        FlowNode flowNode) => GetReference(flowNodesIdsDictionary, flowNode) ??
        throw new InvalidOperationException($"The reference Id of {flowNode} wasn't previously set.");

    /// <summary>
    /// Returns null both for an absent successor and for a node outside the id map, so callers
    /// cannot tell these two cases apart.
    /// </summary>
    private static string? GetReference(
        Dictionary<FlowNode, string> flowNodesIdsDictionary,
        FlowNode? flowNode)
    {
        if (flowNode is null)
            return null;

        if (!flowNodesIdsDictionary.TryGetValue(flowNode, out string? referenceId))
            return null;

        return referenceId;
    }

    /// <summary>
    /// The code converter is passed only when ConvertVBExpressions is set; otherwise null is passed
    /// in its place.
    /// </summary>
    private async Task<IValueParameterModel> GetValueParameterModel<T>(Activity<T> activity, LMYamlSerializerContext context)
    {
        IValueParameterModel parameterModel =
            _serializationOptions.ConvertVBExpressions
                ? await SerializerUtils.ConvertToParamModelAsync(activity, context, _codeConverterService)
                : await SerializerUtils.ConvertToParamModelAsync(activity, context, null);

        return parameterModel;
    }
}
