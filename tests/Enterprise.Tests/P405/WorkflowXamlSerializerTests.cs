using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using Microsoft.CSharp.Activities;
using UiPath.Workflow.Operations.Serializer.Services;
using Xunit;

namespace Enterprise.Tests.P405
{
    public class WorkflowXamlSerializerTests
    {
        private sealed class FixedFinder : IInvalidXamlNodesFinder
        {
            public IReadOnlyList<string> FindInvalidNodes(string xaml) => new[] { "Click_1" };
        }

        private static ActivityBuilder Builder() => new()
        {
            Name = "Flow",
            Properties = { new DynamicActivityProperty { Name = "to", Type = typeof(InArgument<string>) } },
            Implementation = new WriteLine { Text = new InArgument<string>(new CSharpValue<string>("to")) },
        };

        [Fact]
        public void SaveToFile_WritesClassMembersAndImplementation()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory("/w");
            new WorkflowXamlSerializer(fileSystem, new InvalidXamlNodesFinder(), null).SaveToFile("/w/Flow.xaml", Builder());

            var xaml = fileSystem.File.ReadAllText("/w/Flow.xaml");
            Assert.Contains("x:Class=\"Flow\"", xaml);
            Assert.Contains("<x:Property Name=\"to\" Type=\"InArgument(x:String)\" />", xaml);
            Assert.Contains("<WriteLine", xaml);
            Assert.Contains("Text=\"[to]\"", xaml);
        }

        [Fact]
        public void SaveToFile_RefusesMarkupWithInvalidNodes()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory("/w");
            var error = Assert.Throws<UnresolvedActivitiesSaveException>(() =>
                new WorkflowXamlSerializer(fileSystem, new FixedFinder(), null).SaveToFile("/w/Flow.xaml", Builder()));

            Assert.Equal(new[] { "Click_1" }, error.UnresolvedIdRefs);
            Assert.False(fileSystem.File.Exists("/w/Flow.xaml"));
            Assert.Empty(new InvalidXamlNodesFinder().FindInvalidNodes("<Activity xmlns=\"http://schemas.microsoft.com/netfx/2009/xaml/activities\" />"));
        }
    }
}
