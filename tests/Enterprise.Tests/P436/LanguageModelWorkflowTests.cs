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
    }
}
