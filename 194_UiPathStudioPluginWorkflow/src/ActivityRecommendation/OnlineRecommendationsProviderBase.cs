/*
 * Builds a JSON tree of a workflow's activities, marks where a new activity is to be placed, sends
 * it to an online service and returns the suggested activity type names, best first. BuildWorkflow
 * walks the activity graph breadth-first. GetChildren and its helpers list each object's children,
 * and AddChildren turns one level into ActivityNode entries, inserting ActivityNode.InsertionTag
 * in the target container. Subclasses wrap the tree in RequestData through BuildRequestData.
 * GetRecommendation posts that data and reorders the reply by confidence.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.DataBaseServer.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ActivityRecommendation;

internal abstract class OnlineRecommendationsProviderBase
{
    protected const string OnlineServiceVersion = "2.0";

    private const string ActiviytOnlineRecommendationUrl = "https://recommendations.example/ml/next-activity";
    private const string ActivityOnlineRecommendationApiKey = "<API_KEY>";
    private const int ActivityOnlineRecommendationTimeout = 2000;

    private readonly IOnlineRecommendationsWebClient _webClient;

    /// <summary>
    /// Settings are read only when no client is passed in, so an injected client bypasses
    /// settingsService entirely. Null URL or key settings fall back to the constants, and a timeout
    /// of 0 falls back to 2000.
    /// </summary>
    protected OnlineRecommendationsProviderBase(ISettingsServiceWrapper settingsService, IOnlineRecommendationsWebClient webClient = null)
    {
        if (webClient == null)
        {
            var settings = settingsService.GetWorkflowPluginSettings();
            var activityOnlineRecommendationsUrl = settings.ActivityOnlineRecommendationUrl ?? ActiviytOnlineRecommendationUrl;
            var authkey = settings.ActivityOnlineRecommendationApiKey ?? ActivityOnlineRecommendationApiKey;
            var timeout = settings.ActivityOnlineRecommendationTimeout == default ? ActivityOnlineRecommendationTimeout : settings.ActivityOnlineRecommendationTimeout;
            _webClient = new OnlineRecommendationsWebClient(activityOnlineRecommendationsUrl, timeout, authkey);
        }
        else
        {
            _webClient = webClient;
        }
    }

    public async Task<IEnumerable<string>> GetRecommendation(Activity root, Activity targetContainer, int locationIndex, CancellationToken ct)
    {
        // The insertion flag that BuildRequestData reports is not needed here, so it is discarded.
        var requestData = BuildRequestData(root, targetContainer, locationIndex, out _);
        return await GetRecommendation(requestData, ct);
    }

    private async Task<IEnumerable<string>> GetRecommendation(RequestData requestData, CancellationToken ct)
    {
        // A null response, or one with null Activities, yields an empty array. Otherwise each
        // activity is paired with the confidence at the same index and sorted descending. For
        // example, activities [A, B] with confidences [0.2, 0.7] become [B, A].
        var responseData = await _webClient.RequestResponse<RecommendationResponse>(requestData, ct);
        var recommendations = responseData?.Activities?
                                  .Select((activity, index) => new { activity, confidence = responseData.Confidences[index] })
                                  .OrderByDescending(node => node.confidence)
                                  .Select(node => node.activity)
                                  .ToArray()
                              ?? Array.Empty<string>();
        // Names that parse as XAML types are replaced in place by the type's FullName. Names that
        // fail to parse are returned unchanged.
        for (int i = 0; i < recommendations.Length; i++)
        {
            var xamlType = recommendations[i].TryParseXamlType();
            if (xamlType != null)
            {
                recommendations[i] = xamlType.FullName;
            }
        }
        return recommendations;
    }

    protected ActivityNode BuildWorkflow(object root, object targetContainer, int locationIndex, out bool insertionTagAdded)
    {
        // The two queues advance in step: each dynamic object sits at the same position as the
        // ActivityNode built for it. This holds because a node's Children are built from
        // suitablechildren in the same order that those children are enqueued.
        var remaining = new Queue<dynamic>();
        var remainingNode = new Queue<ActivityNode>();
        remaining.Enqueue(root);
        // The root's type name is kept as is, while child names have their generic arguments
        // stripped in AddChildren.
        ActivityNode rootNode = new ActivityNode { Activity = root.GetType().GetXamlTypeName() };
        remainingNode.Enqueue(rootNode);
        insertionTagAdded = false;
        while (remaining.Any())
        {
            dynamic current = remaining.Dequeue();
            ActivityNode currentNode = remainingNode.Dequeue();
            dynamic collection = GetChildren(current);

            List<dynamic> suitablechildren = new List<dynamic>();

            // Flowcharts, flow nodes, state machines and states produce no node of their own.
            // Their suitable descendants are lifted up to the current level, so the tree contains
            // only suitable activities and branch markers.
            foreach (dynamic obj in collection)
            {
                if (SuitableActivity(obj))
                {
                    suitablechildren.Add(obj);
                }
                else
                {
                    List<Object> childList = new List<object>();
                    SetSuitableChildren(obj, childList);
                    suitablechildren.AddRange(childList);
                }
            }
            // Reference equality decides which container receives the insertion tag.
            bool isTargetContainer = (object)current == targetContainer;
            AddChildren(currentNode, suitablechildren, isTargetContainer, locationIndex, out insertionTagAdded);

            // Once the tag is placed, the walk stops. Nodes still queued keep null Children, so
            // the tree is expanded only up to the insertion point in breadth-first order.
            if (insertionTagAdded)
            {
                remaining.Clear();
                remainingNode.Clear();
            }
            else
            {
                foreach (var o in suitablechildren)
                {
                    remaining.Enqueue(o);
                }

                if (currentNode.Children != null)
                {
                    foreach (var o in currentNode.Children)
                    {
                        remainingNode.Enqueue(o);
                    }
                }
            }
        }

        return rootNode;
    }

    /// <summary>
    /// Only for the target container, the tag is placed before the child at locationIndex, and
    /// every later child is dropped. For example, with children [A, B, C], index 1 gives [A,
    /// __INS__] and index 3 gives [A, B, C, __INS__]. An index past the count adds no tag.
    /// </summary>
    private static void AddChildren(ActivityNode node, IEnumerable<dynamic> children, bool isTargetContainer, int locationIndex, out bool insertionTagAdded)
    {
        var childrenNodes = new List<ActivityNode>();
        int currentIndex = 0;
        insertionTagAdded = false;
        foreach (object child in children)
        {
            if (isTargetContainer)
            {
                if (currentIndex++ == locationIndex)
                {
                    childrenNodes.Add(new ActivityNode { Activity = ActivityNode.InsertionTag });
                    insertionTagAdded = true;
                    break;
                }
            }

            // Branch markers are reported under their fixed FullName instead of their CLR type.
            if (child is FakeMLActivity fakeMLActivity)
            {
                childrenNodes.Add(new ActivityNode { Activity = fakeMLActivity.FullName });
            }
            else
            {
                childrenNodes.Add(new ActivityNode { Activity = child.GetType().GetXamlTypeName().StripGenericArguments() });
            }
        }

        if (isTargetContainer && currentIndex == locationIndex)
        {
            childrenNodes.Add(new ActivityNode { Activity = ActivityNode.InsertionTag });
            insertionTagAdded = true;
        }

        // An empty level is stored as null rather than an empty array.
        node.Children = childrenNodes.Any() ? childrenNodes.ToArray() : null;
    }

    /// <summary>
    /// These four container kinds are never emitted as nodes. SetSuitableChildren flattens through
    /// them instead.
    /// </summary>
    private static bool SuitableActivity(dynamic @object)
    {
        switch (@object)
        {
            case System.Activities.Statements.Flowchart _:
                return false;
            case System.Activities.Statements.FlowNode _:
                return false;
            case System.Activities.Statements.StateMachine _:
                return false;
            case System.Activities.Statements.State _:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Recursively descends through unsuitable containers, appending the first suitable object on
    /// each path in visiting order.
    /// </summary>
    private void SetSuitableChildren(dynamic @object, List<dynamic> suitablechildren)
    {
        foreach (dynamic obj in GetChildren(@object))
        {
            if (SuitableActivity(obj))
            {
                suitablechildren.Add(obj);
            }
            else
            {
                SetSuitableChildren(obj, suitablechildren);
            }
        }
    }

    /// <summary>
    /// Each marker subclass stands for one branch slot of If or Switch. Its FullName is sent as the
    /// node's activity, and the branch body is held in Value and becomes its only child.
    /// </summary>
    internal sealed class IfThen : FakeMLActivity
    {
        public override string FullName => "{http://schemas.microsoft.com/netfx/2009/xaml/activities}If.Then";
    }

    internal sealed class IfElse : FakeMLActivity
    {
        public override string FullName => "{http://schemas.microsoft.com/netfx/2009/xaml/activities}If.Else";
    }

    internal sealed class SwitchDefaultCase : FakeMLActivity
    {
        public override string FullName => "{http://schemas.microsoft.com/netfx/2009/xaml/activities}Switch.Default";
    }

    internal sealed class SwitchCase : FakeMLActivity
    {
        public override string FullName => "{http://schemas.microsoft.com/netfx/2009/xaml/activities}Switch.Case";
    }
    internal abstract class FakeMLActivity
    {
        public abstract string FullName { get; }
        public Activity Value { get; set; }
    }

    /// <summary>
    /// Because callers pass a dynamic argument, overload resolution happens at run time, so a
    /// Switch&lt;T&gt; instance binds to the generic GetChildren&lt;T&gt; overload instead of the
    /// Activity case below. An unrecognised object yields no children.
    /// </summary>
    private static IEnumerable<dynamic> GetChildren(dynamic root)
    {
        switch (root)
        {
            case System.Activities.Statements.Flowchart flowchart:
                return GetFlowchartChildren(flowchart);
            case System.Activities.Statements.FlowNode flowNode:
                return GetFlowNodeChildren(flowNode);
            case System.Activities.Statements.StateMachine stateMachine:
                return GetStateMachineChildren(stateMachine);
            case System.Activities.Statements.State state:
                return GetStateChildren(state);
            case System.Activities.Statements.If @if:
                return GetIfChildren(@if);
            case Activity activity:
                return activity.GetDirectChildren(false);
            case FakeMLActivity fakeActivity:
                // A marker's only child is the branch body it wraps.
                return new List<dynamic> { fakeActivity.Value };
            default:
                return new List<dynamic>();
        }
    }

    private static IEnumerable<dynamic> GetChildren<T>(System.Activities.Statements.Switch<T> @switch)
    {
        return GetSwitchChildren(@switch);
    }

    private static IEnumerable<dynamic> GetFlowchartChildren(System.Activities.Statements.Flowchart flowchart)
    {
        var children = new List<dynamic>();
        // Null nodes are skipped. The flowchart's own nodes are returned, and each is then
        // unwrapped by GetFlowNodeChildren.
        foreach (var node in flowchart.Nodes)
        {
            if (node == null)
            {
                continue;
            }

            children.Add(node);
        }

        return children;
    }

    private static IEnumerable<dynamic> GetFlowNodeChildren(System.Activities.Statements.FlowNode flowNode)
    {
        // Only a FlowStep with an action contributes a child. Any other flow node yields nothing.
        if (flowNode is System.Activities.Statements.FlowStep flowStep && flowStep.Action != null)
        {
            return new List<dynamic> { flowStep.Action };
        }

        return new List<dynamic>();
    }

    private static IEnumerable<dynamic> GetStateMachineChildren(System.Activities.Statements.StateMachine stateMachine)
    {
        var children = new List<dynamic>();
        foreach (var state in stateMachine.States)
        {
            if (state == null)
            {
                continue;
            }

            children.Add(state);
        }

        return children;
    }

    private static IEnumerable<dynamic> GetStateChildren(System.Activities.Statements.State state)
    {
        var children = new List<dynamic>();
        // Only Entry and Exit are listed, in that order, and null ones are skipped.
        if (state.Entry != null)
        {
            children.Add(state.Entry);
        }

        if (state.Exit != null)
        {
            children.Add(state.Exit);
        }

        return children;
    }

    private static IEnumerable<dynamic> GetIfChildren(System.Activities.Statements.If @if)
    {
        var children = new List<dynamic>();
        // Then is listed before Else, and each present branch is wrapped in its own marker so the
        // tree keeps the branch label.
        if (@if.Then != null)
        {
            children.Add(new IfThen { Value = @if.Then });
        }

        if (@if.Else != null)
        {
            children.Add(new IfElse { Value = @if.Else });
        }

        return children;
    }

    private static IEnumerable<dynamic> GetSwitchChildren<T>(System.Activities.Statements.Switch<T> @switch)
    {
        var children = new List<dynamic>();
        // The default branch comes first, followed by cases in collection order. Cases whose body
        // is null are skipped.
        if (@switch.Default != null)
        {
            children.Add(new SwitchDefaultCase { Value = @switch.Default });
        }

        foreach (var @case in @switch.Cases)
        {
            if (@case.Value == null)
            {
                continue;
            }

            children.Add(new SwitchCase { Value = @case.Value });
        }

        return children;
    }

    /// <summary>
    /// Implementations build the request, typically from BuildWorkflow, and report whether the
    /// insertion tag was placed.
    /// </summary>
    internal abstract RequestData BuildRequestData(Activity root, Activity targetContainer, int locationIndex, out bool insertionTagAdded);

    /// <summary>
    /// Serialized as the request body, with the JSON property names fixed by the attributes.
    /// </summary>
    internal sealed class RequestData
    {
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("target_platform")]
        public string TargetPlatform { get; set; }
        [JsonProperty("workflow")]
        public ActivityNode Workflow { get; set; }
    }

    internal sealed class ActivityNode
    {
        /// <summary>
        /// Marks the position where a new activity is to be inserted.
        /// </summary>
        public const string InsertionTag = "__INS__";

        [JsonProperty("activity")]
        public string Activity { get; set; }
        [JsonProperty("children")]
        public ActivityNode[] Children { get; set; }
    }

    /// <summary>
    /// Activities and Confidences are read as parallel arrays matched by index.
    /// </summary>
    internal sealed class RecommendationResponse
    {
        [JsonProperty("activities")]
        public string[] Activities { get; set; }
        [JsonProperty("confidences")]
        public double[] Confidences { get; set; }
    }
}
