using System;
using System.Activities;
using System.Activities.Presentation.Annotations;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Contracts.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.StudioCommon.ActivitiesMetadata;
using Xunit;

namespace Enterprise.Tests.P032
{
    public class WorkflowArgumentInfoExtensionsTests
    {
        private sealed class Project : IWorkflowProject
        {
            public string Name { get; set; }
            public string FilePath => null;
            public string Description { get; set; }
            public bool IsTemplate { get; set; }
            public System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint> EntryPoints { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint>();
            public string ProjectDirectory => null;
            public IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores => Array.Empty<ProjectEntitiesStoreData>();
            public ProjectArguments Arguments { get; set; }
            public string ExecutionInstallDirectory => null;
            public string Main { get; set; }
            public string ExceptionHandlerWorkflow { get; set; }
            public UiPath.Project.ProjectData.OutputType OutputType => default;
            public UiPath.Project.ExpressionLanguage ExpressionLanguage => default;
            public UiPath.Shared.TargetFramework TargetFramework => default;
            public UiPath.Project.ProjectData.ProjectProfile ProjectProfile => default;
            public UiPath.Project.ProjectData.RuntimeOptions RuntimeOptions { get; } = new UiPath.Project.ProjectData.RuntimeOptions();
            public UiPath.Project.ProjectData.DesignOptions DesignOptions { get; } = new UiPath.Project.ProjectData.DesignOptions();
            public UiPath.Project.ProjectData.TemplateProjectData TemplateProjectData { get; } = new UiPath.Project.ProjectData.TemplateProjectData();
            public UiPath.Project.ProjectData.PublishData PublishData { get; } = new UiPath.Project.ProjectData.PublishData();
            public System.Collections.Generic.Dictionary<string, string> Dependencies { get; } = new System.Collections.Generic.Dictionary<string, string>();
            public System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData> WebServices { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData>();
            public void AddEntitiesStore(ProjectEntitiesStoreData store) { }
            public ProjectEntitiesStoreData RemoveEntitiesStore(string serviceDocument) => null;
        }

        private sealed class Caller : IWorkflowArgumentInfo
        {
            public string ArgumentType { get; set; }
            public ArgumentDirection Direction { get; set; }
            public string Name { get; set; }
            public bool Required { get; set; }
            public string Type { get; set; }
        }

        private static WorkflowArgumentInfo Info(string name, ArgumentDirection direction, Type type) =>
            new WorkflowArgumentInfo { Name = name, Direction = direction, Type = type.AssemblyQualifiedName, DisplayName = name.ToUpperInvariant(), Annotation = "note", Required = true, HasDefault = true };

        [Fact]
        public void A_workflows_properties_give_its_arguments_with_direction_value_type_default_and_annotation()
        {
            var text = new DynamicActivityProperty { Name = "text", Type = typeof(InArgument<string>), Value = new InArgument<string>(new CSharpValue<string>("\"hi\"")) };
            text.Attributes.Add(new RequiredArgumentAttribute());
            System.Xaml.AttachablePropertyServices.SetProperty(text, Annotation.AnnotationTextProperty, "what to say");
            var properties = new DynamicActivityPropertyCollection
            {
                text,
                new DynamicActivityProperty { Name = "count", Type = typeof(OutArgument<int>) },
                new DynamicActivityProperty { Name = "day", Type = typeof(InOutArgument<DayOfWeek>), Value = new InOutArgument<DayOfWeek>() },
                new DynamicActivityProperty { Name = "plain", Type = typeof(string), Value = "not an argument" }
            };

            var arguments = properties.EnumerateArguments().Select(a => a.SerializableInfo).ToList();

            Assert.Equal(new[] { "text", "count", "day" }, arguments.Select(a => a.Name));
            Assert.Equal(new[] { ArgumentDirection.In, ArgumentDirection.Out, ArgumentDirection.InOut }, arguments.Select(a => a.Direction));
            Assert.Equal(typeof(string).AssemblyQualifiedName, arguments[0].Type);
            Assert.True(arguments[0].Required && arguments[0].HasDefault);
            Assert.Equal("\"hi\"", arguments[0].DefaultValue);
            Assert.Equal("what to say", arguments[0].Annotation);
            Assert.False(arguments[1].Required || arguments[1].HasDefault);
            Assert.True(arguments[2].IsEnum && arguments[2].HasDefault);
            Assert.Null(arguments[2].DefaultValue);
            Assert.Empty(((DynamicActivityPropertyCollection)null).EnumerateArguments());
        }

        [Fact]
        public void Project_arguments_put_in_out_arguments_in_both_lists_and_null_clears_them()
        {
            var project = new Project();
            var arguments = new[]
            {
                Info("a", ArgumentDirection.In, typeof(string)),
                Info("b", ArgumentDirection.Out, typeof(int)),
                Info("c", ArgumentDirection.InOut, typeof(bool))
            };

            project.SetProjectArguments(arguments);

            Assert.Equal(new[] { "a", "c" }, project.Arguments.Input.Select(a => a.Name));
            Assert.Equal(new[] { "b", "c" }, project.Arguments.Output.Select(a => a.Name));
            Assert.Equal(("A", "note", true, true), (project.Arguments.Input[0].DisplayName, project.Arguments.Input[0].Tooltip, project.Arguments.Input[0].Required, project.Arguments.Input[0].HasDefault));

            project.SetProjectArguments(null);
            Assert.Null(project.Arguments);
        }

        [Fact]
        public void Entry_point_arguments_replace_the_previous_ones()
        {
            var entryPoint = new EntryPoint();
            entryPoint.SetArguments(new[] { Info("old", ArgumentDirection.In, typeof(string)) });

            entryPoint.SetArguments(new[] { Info("result", ArgumentDirection.Out, typeof(int)) });
            Assert.Empty(entryPoint.Input);
            Assert.Equal("result", Assert.Single(entryPoint.Output).Name);

            entryPoint.SetArguments(null);
            Assert.Empty(entryPoint.Output);
        }

        [Fact]
        public void Signatures_compare_name_direction_and_type_only()
        {
            var existing = new Dictionary<string, WorkflowArgumentInfo> { ["a"] = Info("a", ArgumentDirection.In, typeof(string)) };
            var existingEx = existing.ToDictionary(p => p.Key, p => new WorkflowArgumentInfoEx(p.Value, typeof(string)));
            var same = new Caller { Name = "a", Direction = ArgumentDirection.In, Type = typeof(string).AssemblyQualifiedName, Required = false };

            Assert.True(same.HasSignatureEquivalent(existing));
            Assert.True(same.HasSignatureEquivalent(existingEx));
            Assert.False(new Caller { Name = "a", Direction = ArgumentDirection.Out, Type = same.Type }.HasSignatureEquivalent(existing));
            Assert.False(new Caller { Name = "a", Direction = ArgumentDirection.In, Type = typeof(int).AssemblyQualifiedName }.HasSignatureEquivalent(existing));
            Assert.False(new Caller { Name = "b", Direction = ArgumentDirection.In, Type = same.Type }.HasSignatureEquivalent(existing));
        }

        [Fact]
        public void An_argument_is_described_from_its_argument_type()
        {
            var info = WorkflowArgumentInfoExtensions.Create<InOutArgument<int>>("counter");

            Assert.Equal(("counter", ArgumentDirection.InOut), (info.Name, info.Direction));
            Assert.Equal(typeof(int).AssemblyQualifiedName, info.Type);
            Assert.Equal(typeof(InOutArgument<int>).AssemblyQualifiedName, info.ArgumentType);
            Assert.Equal(ArgumentDirection.In, WorkflowArgumentInfoExtensions.DirectionFromType(typeof(string)));
        }

        [Fact]
        public void A_placeholder_becomes_a_default_expression_in_the_projects_language()
        {
            var argument = new ArgumentInformation { Name = "n", Type = typeof(int), Direction = ArgumentDirection.In, IsRequired = true, Placeholder = "5" };

            var visualBasic = argument.ToArgumentInfo(ExpressionLanguage.VisualBasic);
            var cSharp = argument.ToArgumentInfo(ExpressionLanguage.CSharp);

            Assert.Equal("5", Assert.IsType<VisualBasicValue<int>>(visualBasic.Default).ExpressionText);
            Assert.Equal("5", Assert.IsType<CSharpValue<int>>(cSharp.Default).ExpressionText);
            Assert.True(cSharp.IsRequired);
            Assert.Null(new ArgumentInformation { Name = "m", Type = typeof(int) }.ToArgumentInfo(ExpressionLanguage.CSharp).Default);
        }
    }
}
