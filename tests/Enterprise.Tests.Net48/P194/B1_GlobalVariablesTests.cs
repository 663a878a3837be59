using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using Moq;
using UiPath.Studio.Plugin.Workflow.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.GlobalVariables;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>
    /// The project's global variables and constants compiled into the assembly the workflows use:
    /// variables notify a change of value, constants keep their initial value, and a definition
    /// that doesn't compile writes nothing.
    /// </summary>
    public sealed class B1_GlobalVariablesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p194-globals-" + Guid.NewGuid().ToString("N"));
        private readonly CSharpGlobalVariablesCompiler _compiler;
        private readonly VisualBasicGlobalVariablesCompiler _vbCompiler;

        public B1_GlobalVariablesTests()
        {
            Directory.CreateDirectory(_folder);
            var container = new Mock<IAssemblyContainer>();
            // The project's loaded assemblies: System holds the type converters that literal values are read with.
            container.Setup(c => c.GetActivitiesAssemblies()).Returns(new[] { typeof(System.ComponentModel.TypeDescriptor).Assembly });
            _compiler = new CSharpGlobalVariablesCompiler(new FileSystem(), container.Object);
            _vbCompiler = new VisualBasicGlobalVariablesCompiler(new FileSystem(), container.Object);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void Variables_and_constants_compile_into_their_classes_with_their_values_and_a_variable_notifies_each_change_once()
        {
            var definitions = new[]
            {
                new GlobalVariableDefinition { Name = "Retries", TypeFullyQualifiedName = "System.Int32", Expression = "1 + 2" },
                new GlobalVariableDefinition { Name = "Owner", TypeFullyQualifiedName = "System.String" },
                new GlobalVariableDefinition { Name = "Timeout", TypeFullyQualifiedName = "System.TimeSpan", Expression = "00:01:30", IsLiteral = true, Constant = true },
            };

            Assert.True(_compiler.Run(definitions, _folder, "GlobalVariables_1", out var path));

            var assembly = Assembly.Load(File.ReadAllBytes(path));
            var variables = assembly.GetType("GlobalVariablesNamespace.GlobalVariables");
            var constants = assembly.GetType("GlobalConstantsNamespace.GlobalConstants");
            Assert.Equal(3, variables.GetProperty("Retries").GetValue(null));
            Assert.Null(variables.GetProperty("Owner").GetValue(null));
            Assert.Equal(TimeSpan.FromSeconds(90), constants.GetProperty("Timeout").GetValue(null));
            Assert.Null(constants.GetProperty("Timeout").SetMethod);
            Assert.Null(variables.GetProperty("Timeout"));

            var changes = new List<string>();
            variables.GetMethod("SubscribeToPropertyChanged", BindingFlags.Static | BindingFlags.NonPublic)
                     .Invoke(null, new object[] { new Action<string, object>((name, value) => changes.Add(name + "=" + value)) });
            variables.GetProperty("Retries").SetValue(null, 3);
            variables.GetProperty("Retries").SetValue(null, 4);
            Assert.Equal(new[] { "Retries=4" }, changes);
        }

        [Fact]
        public void A_definition_that_does_not_compile_writes_no_assembly_and_a_new_assembly_replaces_the_older_ones()
        {
            var good = new[] { new GlobalVariableDefinition { Name = "Retries", TypeFullyQualifiedName = "System.Int32", Expression = "3" } };
            Assert.True(_compiler.Run(good, _folder, "GlobalVariables_1", out var first));

            var bad = new[] { new GlobalVariableDefinition { Name = "Retries", TypeFullyQualifiedName = "System.Int32", Expression = "undeclaredName" } };
            Assert.False(_compiler.Run(bad, _folder, "GlobalVariables_2", out var failed));
            Assert.False(File.Exists(failed));
            Assert.True(File.Exists(first));

            Assert.True(_compiler.Run(good, _folder, "GlobalVariables_3", out var third));
            Assert.True(File.Exists(third));
            Assert.False(File.Exists(first));
        }

        [Fact]
        public void A_visual_basic_project_gets_the_same_modules_from_its_own_expressions()
        {
            var definitions = new[]
            {
                new GlobalVariableDefinition { Name = "Retries", TypeFullyQualifiedName = "System.Int32", Expression = "1 + 2" },
                new GlobalVariableDefinition { Name = "Timeout", TypeFullyQualifiedName = "System.TimeSpan", Expression = "00:01:30", IsLiteral = true, Constant = true },
            };

            Assert.True(_vbCompiler.Run(definitions, _folder, "GlobalVariables_1", out var path));

            var assembly = Assembly.Load(File.ReadAllBytes(path));
            Assert.Equal(3, assembly.GetType("GlobalVariablesNamespace.GlobalVariables").GetProperty("Retries").GetValue(null));
            Assert.Equal(TimeSpan.FromSeconds(90), assembly.GetType("GlobalConstantsNamespace.GlobalConstants").GetProperty("Timeout").GetValue(null));
        }

        [Fact]
        public void A_literal_keeps_its_backslashes_and_quotes_as_written()
        {
            var folder = new GlobalVariableDefinition { Name = "Folder", TypeFullyQualifiedName = "System.String", Expression = @"C:\temp\reports", IsLiteral = true, Constant = true };
            Assert.True(_compiler.Run(new[] { folder }, _folder, "GlobalVariables_1", out var path));
            Assert.Equal(@"C:\temp\reports", Assembly.Load(File.ReadAllBytes(path)).GetType("GlobalConstantsNamespace.GlobalConstants").GetProperty("Folder").GetValue(null));

            var greeting = new GlobalVariableDefinition { Name = "Greeting", TypeFullyQualifiedName = "System.String", Expression = "Say \"hi\"", IsLiteral = true, Constant = true };
            Assert.True(_vbCompiler.Run(new[] { greeting }, _folder, "GlobalVariables_2", out var vbPath));
            Assert.Equal("Say \"hi\"", Assembly.Load(File.ReadAllBytes(vbPath)).GetType("GlobalConstantsNamespace.GlobalConstants").GetProperty("Greeting").GetValue(null));
        }
    }
}
