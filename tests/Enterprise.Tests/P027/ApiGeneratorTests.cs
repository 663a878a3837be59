using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CSharp.Activities;
using UiPath.CodedWorkflowsApiGenerator;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Options;
using UiPath.Studio.Contracts;
using UiPath.Workflow.Operations.Serializer.Services;
using UiPath.WorkflowProcessor.Common.Logging;
using Xunit;

namespace Enterprise.Tests.P027
{
    public class ApiGeneratorTests
    {
        private const string ActivitiesSource = @"
using System.Activities;
using System.Activities.DesignViewModels;
namespace UiPath.Demo.Activities
{
    public class SendMessage : CodeActivity
    {
        [RequiredArgument] public InArgument<string> To { get; set; }
        public InArgument<int> Retries { get; set; }
        public OutArgument<bool> Sent { get; set; }
    }
    public class SendMessageViewModel
    {
        public DesignInArgument<string> To { get; set; }
        public DesignInArgument<int> Retries { get; set; }
        public DesignOutArgument<bool> Sent { get; set; }
        public DesignInArgument<bool> ContinueOnError { get; set; }
    }
    public class Wait<T> : CodeActivity { }
    public class InvokeWorkflow : CodeActivity { }
    public class SendMessageAgain : CodeActivity { }
}";

        private const string MetadataJson = @"{ ""Activities"": [
  { ""FullName"": ""UiPath.Demo.Activities.SendMessage"", ""ShortName"": ""Send Message"", ""ViewModelType"": ""UiPath.Demo.Activities.SendMessageViewModel"",
    ""Properties"": [ { ""Name"": ""Retries"", ""IsRequired"": false, ""OrderIndex"": 2 }, { ""Name"": ""To"", ""OrderIndex"": 1 } ] },
  { ""FullName"": ""UiPath.Demo.Activities.SendMessageAgain"", ""ShortName"": ""SendMessage"", ""ViewModelType"": ""UiPath.Demo.Activities.SendMessageViewModel"" },
  { ""FullName"": ""UiPath.Demo.Activities.Wait`1"", ""ViewModelType"": ""UiPath.Demo.Activities.SendMessageViewModel"" },
  { ""FullName"": ""UiPath.Demo.Activities.InvokeWorkflow"", ""ViewModelType"": ""UiPath.Demo.Activities.SendMessageViewModel"" },
  { ""FullName"": ""UiPath.Demo.Activities.Missing"", ""ViewModelType"": ""UiPath.Demo.Activities.MissingViewModel"" } ] }";

        private static readonly Lazy<Assembly> DemoActivities = new(BuildDemoActivities);

        /// <summary>An activities package assembly (name, activities, view models, embedded metadata) compiled for the test.</summary>
        private static Assembly BuildDemoActivities()
        {
            var references = new[] { typeof(object), typeof(Activity), typeof(System.Activities.DesignViewModels.DesignProperty), typeof(System.ComponentModel.INotifyPropertyChanged) }
                .Select(t => t.Assembly.Location)
                .Concat(Directory.GetFiles(Path.GetDirectoryName(typeof(object).Assembly.Location)!, "System.Runtime.dll"))
                .Distinct()
                .Select(p => MetadataReference.CreateFromFile(p));
            var compilation = CSharpCompilation.Create("UiPath.Demo.Activities",
                new[] { CSharpSyntaxTree.ParseText(ActivitiesSource) }, references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var peStream = new MemoryStream();
            var resource = new ResourceDescription("UiPath.Demo.Activities.ActivitiesMetadata.json",
                () => new MemoryStream(System.Text.Encoding.UTF8.GetBytes(MetadataJson)), true);
            var result = compilation.Emit(peStream, manifestResources: new[] { resource });
            Assert.True(result.Success, string.Join("\n", result.Diagnostics));
            var assembly = Assembly.Load(peStream.ToArray());
            // The generator names activity types by assembly-qualified name, as the program's assembly resolver serves them.
            AppDomain.CurrentDomain.AssemblyResolve += (_, args) => args.Name.StartsWith("UiPath.Demo.Activities,") ? assembly : null;
            return assembly;
        }

        [Fact]
        public void Context_DescribesOneMethodPerUsableActivity()
        {
            var context = new ApiServiceGeneratorContext(new[] { typeof(ApiGeneratorTests).Assembly, DemoActivities.Value });

            Assert.Equal("Demo", context.PackageName);
            Assert.Equal("UiPath.Demo.Activities", context.AssemblyName);
            // Generic and skipped activities get no method; the second "SendMessage" is dropped; an unknown view model is left out.
            var method = Assert.Single(context.GetMethodsMetadata());
            Assert.Equal("SendMessage", method.MethodName);
            Assert.Equal("UiPath.Demo.Activities.SendMessage", method.ActivityName);
            // The first out argument becomes the return value; ContinueOnError is never a parameter.
            Assert.Equal("sent", method.ReturnParameter.Name);
            Assert.Equal(typeof(bool), method.ReturnParameter.Type);
            var parameters = method.Parameters.OrderBy(p => p.OrderIndex).ToList();
            Assert.Equal(new[] { "to", "retries" }, parameters.Select(p => p.Name));
            Assert.True(parameters[0].IsRequired);
            Assert.False(parameters[1].IsRequired);
            Assert.Equal(new[] { "System" }, context.Usings.Keys);
        }

        [Fact]
        public void A_type_from_an_imported_namespace_in_another_assembly_adds_its_assembly()
        {
            var context = new ApiServiceGeneratorContext(new[] { DemoActivities.Value });
            Assert.Contains("System", context.Usings.Keys);

            context.AddReference(typeof(Uri));

            Assert.Contains(typeof(Uri).Assembly.FullName, context.AssemblyReferences.Keys);
        }

        [Fact]
        public async Task GenerateAsync_WritesServiceSourcesMetadataAndWrappers_ThenStartsTheCompiler()
        {
            var output = Path.Combine(Path.GetTempPath(), "p027-" + Guid.NewGuid().ToString("N"));
            var startedAt = DateTime.UtcNow.AddSeconds(-1);
            try
            {
                var service = CodedWorkflowsApiGeneratorServiceFactory.CreateApiGeneratorService();
                var assemblies = new Dictionary<string, Assembly> { { "/packages/UiPath.Demo.Activities.dll", DemoActivities.Value } };

                // The activity compiler program is not beside the generator here, so that last step stops.
                await Assert.ThrowsAsync<FileNotFoundException>(() => service.GenerateAsync(
                    new LoggingScope(null, new LoggingScopeOptions()),
                    new ApiGeneratorOptions { OutputPath = output, PackageName = "UiPath.Demo.Activities", PackageVersion = "1.0.0" },
                    assemblies));

                var sources = string.Join("\n", Directory.GetFiles(Path.Combine(output, "Services")).Select(File.ReadAllText));
                Assert.Contains("IDemoService", sources);
                Assert.Contains("SendMessage(", sources);
                Assert.Contains("DemoRegistry", sources);
                Assert.Contains("CodedWorkflowsServiceRegistry", sources);

                var metadata = File.ReadAllText(Path.Combine(output, "Metadata", "DemoServiceMetadata.json"));
                Assert.Contains("\"MethodName\":\"SendMessage\"", metadata);

                var wrapper = File.ReadAllText(Path.Combine(output, "GeneratedXamls", "_InternalSendMessage.xaml"));
                Assert.Contains("x:Class=\"SendMessage\"", wrapper);
                Assert.Contains("Name=\"To\"", wrapper);
                Assert.Contains("To=\"[To]\"", wrapper);
                Assert.Contains("Sent=\"[Sent]\"", wrapper);
                Assert.Empty(Directory.GetFiles(Path.Combine(output, "GeneratedXamls", "Errors")));
                Assert.True(Directory.Exists(Path.Combine(output, "GeneratedSources")));

                // The compiler's options file names the library, the wrappers and the package's assemblies.
                var optionsFile = CompilerOptionsFiles(output, startedAt).Single();
                var options = File.ReadAllText(optionsFile);
                Assert.Contains("\"LibraryName\":\"Demo\"", options);
                Assert.Contains("_InternalSendMessage.xaml", options);
                Assert.Contains("UiPath.Demo.Activities.dll", options);
            }
            finally
            {
                foreach (var file in CompilerOptionsFiles(output, startedAt)) File.Delete(file);
                if (Directory.Exists(output)) Directory.Delete(output, true);
            }
        }

        /// <summary>The options files (random 8.3 names in the temp folder) that name this run's output folder.</summary>
        private static List<string> CompilerOptionsFiles(string output, DateTime since) =>
            new DirectoryInfo(Path.GetTempPath()).EnumerateFiles()
                .Where(f => System.Text.RegularExpressions.Regex.IsMatch(f.Name, @"^[a-z0-9]{8}\.[a-z0-9]{3}$") && f.LastWriteTimeUtc >= since && f.Length < 100_000)
                .Where(f => ReadOrEmpty(f.FullName).Replace("\\/", "/").Contains(output))
                .Select(f => f.FullName)
                .ToList();

        private static string ReadOrEmpty(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        [Fact]
        public void XamlWrapperWithMissingRequiredArgument_GoesToTheErrorsFolder()
        {
            var output = Path.Combine(Path.GetTempPath(), "p027-" + Guid.NewGuid().ToString("N"));
            try
            {
                var context = new ApiServiceGeneratorContext(new[] { DemoActivities.Value });
                var method = context.GetMethodsMetadata().Single();
                method.Parameters = method.Parameters.Where(p => p.OriginalName != "To").ToList();
                var generator = new UiPath.CodedWorkflowsApiGenerator.Services.ActivityXamlWrapperGenerator(output, new FileSystem(),
                    new InvalidXamlNodesFinder(), new UiPath.CodedWorkflowsApiGenerator.Services.WorkflowActivityBuilderService(context));

                generator.GenerateXamlWrapper(method, context.AssemblyName);

                Assert.False(File.Exists(Path.Combine(output, "_InternalSendMessage.xaml")));
                Assert.True(File.Exists(Path.Combine(output, "Errors", "_InternalSendMessage.xaml")));
                var errors = File.ReadAllText(Path.Combine(output, "Errors", "_ErrorUiPath.Demo.Activities.SendMessage.log"));
                Assert.Contains("'To'", errors);
            }
            finally
            {
                if (Directory.Exists(output)) Directory.Delete(output, true);
            }
        }

        [Fact]
        public void ServiceLocator_ChildKeepsItsRegistrations_AndResolvesWithGivenValues()
        {
            var root = UiPath.Studio.App.ServiceLocator.ServiceLocator.New();
            root.RegisterType<IFileSystem, FileSystem>();
            var child = root.CreateNew(locator =>
            {
                locator.RegisterType<IInvalidXamlNodesFinder, InvalidXamlNodesFinder>();
                return true;
            });

            Assert.Same(root.ResolveType<IFileSystem>(), child.ResolveType<IFileSystem>());
            Assert.NotNull(child.ResolveType<IInvalidXamlNodesFinder>());
            Assert.Throws<InvalidOperationException>(() => root.ResolveType<IInvalidXamlNodesFinder>());

            var serializer = child.ResolveType<WorkflowXamlSerializer>(System.Text.Encoding.Unicode);
            Assert.NotNull(serializer);
            Assert.Same(child, child.ResolveType<IServiceLocator>());
        }

        [Fact]
        public void An_access_locator_holds_the_generators_in_its_child_and_leaves_the_given_locator_unchanged()
        {
            var root = UiPath.Studio.App.ServiceLocator.ServiceLocator.New();
            var child = (IServiceLocator)typeof(CodedWorkflowsApiGeneratorServiceFactory).Assembly
                .GetType("UiPath.CodedWorkflowsApiGenerator.ServiceRegistry")!
                .GetMethod("CreateAccessLocatorForContext")!.Invoke(null, new object[] { root })!;
            var context = new ApiServiceGeneratorContext(new[] { DemoActivities.Value });

            Assert.NotNull(child.ResolveType<UiPath.CodedWorkflowsApiGenerator.Interfaces.IWorkflowActivityBuilderService>(context));
            Assert.Throws<InvalidOperationException>(() => root.ResolveType<UiPath.CodedWorkflowsApiGenerator.Interfaces.IWorkflowActivityBuilderService>(context));
        }
    }
}
