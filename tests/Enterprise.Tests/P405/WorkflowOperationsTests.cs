using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UiPath.Executor.Debugger.Api.Models.FlowControl;
using UiPath.Shared.Workflow;
using UiPath.Workflow.Operations;
using UiPath.Workflow.Operations.Handling;
using UiPath.Workflow.Operations.Models;
using UiPath.Workflow.Operations.Serializer.Services;
using UiPath.Workflow.Operations.Transform.Services;
using Xunit;

namespace Enterprise.Tests.P405
{
    public class WorkflowOperationsTests
    {
        private const string Xaml = @"<Activity xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities""
  xmlns:sap2010=""http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation""
  xmlns:ui=""http://schemas.uipath.com/workflow/activities"">
  <Sequence sap2010:WorkflowViewState.IdRef=""Sequence_1"">
    <ui:UnresolvedActivity sap2010:WorkflowViewState.IdRef=""Click_1"" />
    <ui:UnresolvedActivityWithResult />
    <ui:LogMessage sap2010:WorkflowViewState.IdRef=""LogMessage_1"" />
  </Sequence>
</Activity>";

        [Fact]
        public void UnresolvedActivityDetector_FindsUnresolvedElementsAndTheirIdRefs()
        {
            Assert.True(UnresolvedActivityXamlDetector.ContainsUnresolvedActivities(Xaml));
            Assert.True(UnresolvedActivityXamlDetector.FastContainsUnresolvedActivities(Xaml));
            Assert.Equal(new[] { "Click_1", "UnresolvedActivityWithResult" }, UnresolvedActivityXamlDetector.GetUnresolvedActivityIdRefs(Xaml));

            var sequence = XDocument.Parse(Xaml).Root.Elements().Single();
            Assert.Equal(2, UnresolvedActivityXamlDetector.GetUnresolvedActivityIdRefs(sequence).Count);
            Assert.False(UnresolvedActivityXamlDetector.ContainsUnresolvedActivities(Xaml.Replace("ui:Unresolved", "ui:Resolved")));
        }

        [Fact]
        public void UnresolvedActivitiesSaveException_NamesFileAndIds()
        {
            var exception = new UnresolvedActivitiesSaveException("Main.xaml", new[] { "Click_1", "Type_2" });

            Assert.StartsWith("Cannot save 'Main.xaml': contains unresolved activities (Click_1, Type_2).", exception.Message);
        }

        [Fact]
        public void TextExpressionHelper_SetKeepsTheListInstanceAlreadyHeld()
        {
            var builder = new ActivityBuilder();
            var held = TextExpressionHelper.GetNamespaces(builder);
            held.Add("System");

            TextExpressionHelper.SetNamespaces(builder, new List<string> { "System.Linq", "System.Data" });
            TextExpressionHelper.SetNamespaces(builder, held);

            Assert.Same(held, TextExpressionHelper.GetNamespaces(builder));
            Assert.Equal(new[] { "System.Linq", "System.Data" }, held);
        }

        [Fact]
        public void TextExpressionHelper_InScopeReadsTheRootOfThePreparedWorkflow()
        {
            var child = new WriteLine();
            var root = new Sequence { Activities = { child } };
            TextExpressionHelper.SetNamespacesForImplementation(root, new List<string> { "System.IO" });
            WorkflowInspectionServices.CacheMetadata(root);

            Assert.Equal(new[] { "System.IO" }, TextExpressionHelper.GetNamespacesInScope(child));
        }

        [Fact]
        public void IsSingleChildContainer_TellsBodiesFromBranchesAndCollections()
        {
            Assert.True(new While().IsSingleChildContainer());
            Assert.True(new ForEach<int>().IsSingleChildContainer());
            Assert.False(new If().IsSingleChildContainer());
            Assert.False(new Sequence().IsSingleChildContainer());
            Assert.False(new Flowchart().IsSingleChildContainer());
            Assert.False(new WriteLine().IsSingleChildContainer());
        }

        private sealed class Node
        {
            public Node Parent;
            public CompositeActivityId Id;
            public string[] Variables = new string[0];
            public object Activity;
        }

        private sealed class Explorer : IWorkflowExplorer<Node>
        {
            public CompositeActivityId GetSmartCompositeId(Node item) => item.Id;
            public CompositeActivityId GetCompositeId(Node item) => item.Id;
            public Node GetParent(Node item) => item.Parent;
            public Node GetParentWithId(Node item)
            {
                for (var parent = item.Parent; parent != null; parent = parent.Parent)
                    if (parent.Id != null) return parent;
                return null;
            }
            public IEnumerable<string> GetVariablesNames(Node item) => item.Variables;
            public object GetValue(Node item) => item.Activity;
        }

        [Fact]
        public void FlowControlActionsBuilder_AssignsGlobalsArgumentsAndScopesOutermostFirstThenJumps()
        {
            var root = new Node { Id = new CompositeActivityId { Id = "1" }, Activity = new Sequence(), Variables = new[] { "shared" } };
            var loop = new Node { Parent = root, Id = new CompositeActivityId { Id = "1.1" }, Activity = new While(), Variables = new[] { "shared" } };
            var unnamed = new Node { Parent = loop };
            var start = new Node { Parent = unnamed, Id = new CompositeActivityId { Id = "1.1.1" }, Activity = new WriteLine() };
            var variables = new Dictionary<string, VariableModel>
            {
                ["shared"] = new VariableModel { Name = "shared", ExpressionText = "1" },
                ["arg"] = new VariableModel { Name = "arg", ExpressionText = "\"a\"" },
            };
            var globals = new List<VariableModel> { new VariableModel { Name = "Total", ExpressionText = "5" } };

            var actions = new FlowControlActionsBuilder<Node>(new Explorer()).Build(start, variables, globals);

            // The loop has a single body, so no jump into it; the sequence gets one jump to the loop.
            Assert.Collection(actions,
                a => Assert.Equal(("1", "GlobalVariables.Total", "5"), Set(a)),
                a => Assert.Equal(("1", "arg", "\"a\""), Set(a)),
                a => Assert.Equal(("1", "1.1"), Jump(a)),
                a => Assert.Equal(("1.1", "shared", "1"), Set(a)));
        }

        private static (string, string, string) Set(IFlowControlAction action)
        {
            var set = Assert.IsType<SetValue>(action);
            return (set.ActivityId.Id, set.Name, set.ExpressionText);
        }

        private static (string, string) Jump(IFlowControlAction action)
        {
            var jump = Assert.IsType<JumpToChildActivity>(action);
            return (jump.ActivityId.Id, jump.ChildActivityId.Id);
        }
    }
}
