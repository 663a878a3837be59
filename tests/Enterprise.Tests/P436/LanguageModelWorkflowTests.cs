using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.VisualBasic.Activities;
using UiPath.LanguageModel.Workflow;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using Xunit;

namespace Enterprise.Tests.P436
{
    public class LanguageModelWorkflowTests
    {
        private sealed class FileReferences : IMetadataReferenceProvider
        {
            public MetadataReference GetMetadataReference(Assembly assembly) => MetadataReference.CreateFromFile(assembly.Location);
        }

        private sealed class PlainFactory : IActivityFactory
        {
            public Activity Create(Type activityType, string configurationData, string uiPathActivityTypeId) =>
                (Activity)Activator.CreateInstance(activityType);
        }

        private static IEnumerable<Activity> Flatten(Activity activity) =>
            new[] { activity }.Concat(WorkflowInspectionServices.GetActivities(activity).SelectMany(Flatten));

        public sealed class GridActivity : CodeActivity
        {
            public List<string[]> Rows { get; set; } = new List<string[]>();
            public Dictionary<DayOfWeek, string> Names { get; set; }
        }

        [Fact]
        public async Task Serializer_WritesWorkflowAsYaml()
        {
            var builder = new ActivityBuilder { Name = "Greeter" };
            builder.Properties.Add(new DynamicActivityProperty { Name = "userName", Type = typeof(InArgument<string>) });
            var sequence = new Sequence { DisplayName = "Main" };
            sequence.Variables.Add(new Variable<int>("counter"));
            sequence.Activities.Add(new WriteLine { DisplayName = "Say hello", Text = new InArgument<string>(new VisualBasicValue<string>("\"Hello \" & userName")) });
            builder.Implementation = sequence;

            var serializer = LMYamlSerializer.CreateSerializer(new FileReferences(), new DefaultAssemblyContainer(), null,
                new SerializationOptions { ConvertVBExpressions = false, ProcessName = "Greeter" });
            var result = await serializer.SerializeAsModelAsync(builder);

            var yaml = result.ToString();
            Assert.Contains("userName", yaml);
            Assert.Contains("counter", yaml);
            Assert.Contains("displayName: \"Say hello\"", yaml);
            // The console line is written as the log message activity that the model knows.
            Assert.Contains("activity: UiPath.Core.Activities.LogMessage", yaml);
            Assert.Empty(result.Errors);
        }

        [Fact]
        public async Task Deserializer_BuildsWorkflowFromYaml()
        {
            var yaml = string.Join("\n",
                "processName: Greeter",
                "workflow:",
                "- displayName: Say hello",
                "  activity: System.Activities.Statements.WriteLine",
                "  params:",
                "    Text: \"[[\\\"Hello \\\" + userName]]\"",
                "variables:",
                "- name: counter",
                "  type: System.Int32",
                "arguments:",
                "- direction: In",
                "  name: userName",
                "  type: System.String");
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(),
                new DeserializationOptions { UseFallbackTrigger = false, UseFallbackActivity = false });
            var result = await deserializer.DeserializeAsync(yaml);

            Assert.Empty(result.Errors);
            var workflow = Assert.IsType<DynamicActivity>(result.Activity);
            Assert.Equal(typeof(InArgument<string>), workflow.Properties["userName"].Type);
            var writeLine = WorkflowInspectionServices.GetActivities(workflow).SelectMany(Flatten).OfType<WriteLine>().Single();
            Assert.Equal("Say hello", writeLine.DisplayName);
            var text = Assert.IsAssignableFrom<System.Activities.Expressions.ITextExpression>(writeLine.Text.Expression);
            Assert.Equal("\"Hello \" + userName", text.ExpressionText);
        }

        [Fact]
        public async Task Deserializer_DeclaresNestedGenericVariablesAndRenamedArguments()
        {
            var yaml = string.Join("\n",
                "processName: Lookup",
                "workflow:",
                "- displayName: Show event",
                "  activity: System.Activities.Statements.WriteLine",
                "  params:",
                "    Text: \"[[event]]\"",
                "variables:",
                "- name: lookup",
                "  type: List<Dictionary<String, Int32>>",
                "arguments:",
                "- direction: In",
                "  name: event",
                "  type: System.String");
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(),
                new DeserializationOptions { UseFallbackTrigger = false, UseFallbackActivity = false });
            var result = await deserializer.DeserializeAsync(yaml);

            Assert.Empty(result.Errors);
            var workflow = Assert.IsType<DynamicActivity>(result.Activity);
            var activities = WorkflowInspectionServices.GetActivities(workflow).SelectMany(Flatten).ToList();
            var lookup = activities.OfType<Sequence>().SelectMany(s => s.Variables).Single(v => v.Name == "lookup");
            Assert.Equal(typeof(List<Dictionary<string, int>>), lookup.Type);
            // The keyword argument is renamed, and the property carries the name the expression uses.
            Assert.Equal(typeof(InArgument<string>), workflow.Properties["_event"].Type);
            var text = Assert.IsAssignableFrom<System.Activities.Expressions.ITextExpression>(activities.OfType<WriteLine>().Single().Text.Expression);
            Assert.Equal("_event", text.ExpressionText);
        }

        [Fact]
        public async Task Deserializer_ReportsArgumentOfUnknownType()
        {
            var yaml = string.Join("\n",
                "processName: Greeter",
                "workflow:",
                "- displayName: Say hello",
                "  activity: System.Activities.Statements.WriteLine",
                "  params:",
                "    Text: \"[[userName]]\"",
                "arguments:",
                "- direction: In",
                "  name: userName",
                "  type: NoSuchType");
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(),
                new DeserializationOptions { UseFallbackTrigger = false, UseFallbackActivity = false, AbortOnTypeError = false });
            var result = await deserializer.DeserializeAsync(yaml);

            Assert.Contains(result.Errors, e => e.Contains("NoSuchType for argument userName"));
        }

        [Fact]
        public void Deserializer_ListsDependenciesWithoutPackagesKey()
        {
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(), new DeserializationOptions());

            var packages = deserializer.GetPackageDependencies("processName: Greeter\nworkflow: []").ToList();

            Assert.Equal(new[] { ("UiPath.System.Activities", "*") }, packages);
        }

        [Fact]
        public async Task Serializer_WritesWorkflowWithoutActivities()
        {
            var serializer = LMYamlSerializer.CreateSerializer(new FileReferences(), new DefaultAssemblyContainer(), null,
                new SerializationOptions { ConvertVBExpressions = false, ProcessName = "Empty" });
            var result = await serializer.SerializeAsModelAsync(new ActivityBuilder { Name = "Empty" });

            Assert.Empty(result.Errors);
            Assert.Empty(result.Model.Workflow);
        }

        [Fact]
        public async Task Deserializer_AcceptsLowerCaseStepListAndDelegateNames()
        {
            var yaml = string.Join("\n",
                "processName: Loop",
                "workflow:",
                "- displayName: Each name",
                "  activity: System.Activities.Statements.ForEach<System.String>",
                "  params:",
                "    Values: \"[[names]]\"",
                "    body:",
                "      variables:",
                "      - name: name",
                "        type: System.String",
                "      Handler:",
                "        displayName: Show name",
                "        activity: System.Activities.Statements.WriteLine",
                "- displayName: Check",
                "  activity: System.Activities.Statements.If",
                "  params:",
                "    Condition: \"[[names.Count > 0]]\"",
                "    then:",
                "    - displayName: First",
                "      activity: System.Activities.Statements.WriteLine",
                "    - displayName: Second",
                "      activity: System.Activities.Statements.WriteLine",
                "variables:",
                "- name: names",
                "  type: System.Collections.Generic.List<System.String>");
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(),
                new DeserializationOptions { UseFallbackTrigger = false, UseFallbackActivity = false });
            var result = await deserializer.DeserializeAsync(yaml);

            Assert.Empty(result.Errors);
            var writeLines = WorkflowInspectionServices.GetActivities(result.Activity).SelectMany(Flatten).OfType<WriteLine>();
            Assert.Equal(new[] { "Show name", "First", "Second" }, writeLines.Select(w => w.DisplayName));
        }

        [Fact]
        public async Task Deserializer_FillsEmptyInnerArrayAndSkipsUnknownEnumKey()
        {
            var yaml = string.Join("\n",
                "processName: Grid",
                "workflow:",
                "- displayName: Grid",
                "  activity: Enterprise.Tests.P436.LanguageModelWorkflowTests+GridActivity",
                "  params:",
                "    Rows:",
                "    - - a",
                "      - b",
                "    - []",
                "    Names:",
                "      Monday: first",
                "      Someday: never");
            var deserializer = LMYamlDeserializer.CreateDeserializer(new FileReferences(), new PlainFactory(),
                new DeserializationOptions { UseFallbackTrigger = false, UseFallbackActivity = false });
            var result = await deserializer.DeserializeAsync(yaml);

            var grid = WorkflowInspectionServices.GetActivities(result.Activity).SelectMany(Flatten).OfType<GridActivity>().Single();
            Assert.Equal(new[] { new[] { "a", "b" }, new string[0] }, grid.Rows);
            Assert.Equal(new Dictionary<DayOfWeek, string> { [DayOfWeek.Monday] = "first" }, grid.Names);
            Assert.Contains(result.Errors, e => e.Contains("from Someday"));
        }

        [Fact]
        public void TypeDefinition_DescribesDelegateBodyOfActivity()
        {
            var result = new TypeDefinitionBuilder().BuildActivityDefinition(typeof(ForEach<string>));

            Assert.Contains(" Body;", result.ActivityDefinition);
            Assert.Contains("Sequence Handler;", result.AdditionalTypeDefinitions);
        }
    }
}
