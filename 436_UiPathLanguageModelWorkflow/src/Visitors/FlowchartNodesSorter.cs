/*
 * Builds an adjacency map from a flowchart's nodes and returns them in pre-order from the start
 * node. Each node kind adds its successors: a step its next node, a decision its true branch then
 * its false branch, and a generic switch its default then its cases.
 */
using System.Activities.Statements;
using System.Collections.Generic;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal static class FlowchartNodesSorter
{
    public static IList<FlowNode> Run(Flowchart flowchart)
    {
        var edges = new Dictionary<FlowNode, List<FlowNode>>();

        // We must add every distinct node first to account for nodes with
        //  no outgoing edges (1..* links)
        foreach (var node in flowchart.Nodes)
        {
            ProcessFlowNode(node, edges);
        }

        // Nodes the walk cannot reach from the start node are dropped, and a null start node
        // yields an empty list.
        return SortingUtils.SortInPreOrder(edges, flowchart.StartNode);
    }

    private static void ProcessFlowNode(FlowNode node, Dictionary<FlowNode, List<FlowNode>> edges)
    {
        if (!edges.TryGetValue(node, out _))
        {
            // At least the initial node should present in the result
            edges[node] = new List<FlowNode>();
        }

        var nodeType = node.GetType();
        switch (node)
        {
            case FlowStep flowStep:
                ProcessFlowStep(flowStep, edges);
                break;
            case FlowDecision flowDecision:
                ProcessFlowDecision(flowDecision, edges);
                break;
            default:
                // FlowSwitch is generic over its case type, so a plain type pattern cannot match
                // it; the dynamic argument lets the runtime bind ProcessFlowSwitch with the right
                // type argument.
                if (nodeType.IsGenericType && typeof(FlowSwitch<>) == nodeType.GetGenericTypeDefinition())
                {
                    ProcessFlowSwitch(node as dynamic, edges);
                }
                break;
        }
    }

    private static void ProcessFlowStep(FlowStep flowStep, Dictionary<FlowNode, List<FlowNode>> edges)
    {
        if (flowStep.Next == null)
        {
            return;
        }

        edges[flowStep].Add(flowStep.Next);
    }

    private static void ProcessFlowDecision(FlowDecision flowDecision, Dictionary<FlowNode, List<FlowNode>> edges)
    {
        if (flowDecision.True != null)
        {
            edges[flowDecision].Add(flowDecision.True);
        }
        if (flowDecision.False != null)
        {
            edges[flowDecision].Add(flowDecision.False);
        }
    }

    private static void ProcessFlowSwitch<T>(FlowSwitch<T> flowSwitch, Dictionary<FlowNode, List<FlowNode>> edges)
    {
        if (flowSwitch.Default != null)
        {
            edges[flowSwitch].Add(flowSwitch.Default);
        }
        // Case targets are added in the order the cases are enumerated; a node reached by several
        // cases appears more than once here, but the pre-order walk lists it only once.
        foreach (var caseItem in flowSwitch.Cases)
        {
            edges[flowSwitch].Add(caseItem.Value);
        }
    }
}
