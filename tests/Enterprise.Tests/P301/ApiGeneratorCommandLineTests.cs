using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using UiPath.CodedWorkflowsApiGenerator.CommandLine;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Options;
using UiPath.WorkflowProcessor.CommandLine.Common.Utils;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Logging;
using Xunit;
using Generator = UiPath.CodedWorkflowsApiGenerator.CommandLine.CodedWorkflowsApiGenerator;

namespace Enterprise.Tests.P301
{
    public class ApiGeneratorCommandLineTests
    {
        private static readonly string[] GenerateArgs = { "generate", "-p", "pkg.nupkg", "-o", "out", "-f", "net6.0-windows", "-v", "1.0.0", "-n", "UiPath.Demo.Activities" };

        [Fact]
        public void Generate_HandsTheParsedOptionsToTheGenerator()
        {
            var generator = new RecordingGenerator();
            Assert.Equal(0, Program.RunGenerator(new DefaultTraceListener(), Scope(), generator, GenerateArgs));
            var options = generator.Options.Single();
            Assert.Equal(("pkg.nupkg", "out", "net6.0-windows", "1.0.0", "UiPath.Demo.Activities"),
                (options.PackagePath, options.OutputPath, options.Framework, options.PackageVersion, options.PackageName));
        }

        [Fact]
        public void RunGenerator_AnswersMinusOneForBadArgumentsAndForAnyFailure()
        {
            var listener = new DefaultTraceListener();
            Assert.Equal(-1, Program.RunGenerator(listener, Scope(), new RecordingGenerator(), new[] { "publish" }));
            Assert.Equal(-1, Program.RunGenerator(listener, Scope(), new RecordingGenerator { Failure = new UiPathLocalizedException("bad") }, GenerateArgs));
            Assert.Equal(-1, Program.RunGenerator(listener, Scope(), new RecordingGenerator { Failure = new InvalidOperationException("boom") }, GenerateArgs));
            Assert.DoesNotContain(listener, Trace.Listeners.Cast<TraceListener>());
        }

        [Fact]
        public void Run_FailsWithoutInstallingWhenThePackageFileIsMissing()
        {
            var fileSystem = new MockFileSystem();
            var args = new[] { "generate", "-p", "/in/missing.nupkg", "-o", "/out", "-f", "net6.0", "-v", "1.0.0", "-n", "UiPath.Demo.Activities" };

            Assert.Equal(-1, Program.RunGenerator(new DefaultTraceListener(), Scope(), new Generator(null, fileSystem), args));
            Assert.False(fileSystem.Directory.Exists("/out"));
        }

        [Fact]
        public void ErrorList_IsTheHeaderAndOneLinePerError()
        {
            var logger = new Logger();
            Assert.Equal("Invalid:" + Environment.NewLine + "  1. a" + Environment.NewLine + "  2. b", logger.FormatErrorList("Invalid:", new List<string> { "a", "b" }));
            Assert.Equal("H" + Environment.NewLine + "  a", logger.FormatErrorList("H", new List<string> { "a" }, showErrCode: false));
            Assert.Equal(string.Empty, logger.FormatErrorList("H", new List<string>()));
        }

        [Fact]
        public void AssemblyResolver_LoadsThePackagesAssembliesAndSkipsOnesThatFail()
        {
            var bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dll");
            File.WriteAllText(bad, "not an assembly");
            try
            {
                var good = typeof(Logger).Assembly.Location;
                var loaded = new AssemblyResolver(Scope(), true).LoadDependencies(new[] { good, bad, good }).ToList();
                Assert.Equal(new[] { typeof(Logger).Assembly }, loaded);
                Assert.Throws<BadImageFormatException>(() => new AssemblyResolver(Scope(), false).LoadDependencies(new[] { bad }).ToList());
            }
            finally
            {
                File.Delete(bad);
            }
        }

        private static LoggingScope Scope() => new LoggingScope(null, null);

        private sealed class RecordingGenerator : ICodedWorkflowsApiGenerator
        {
            public readonly List<CommandLineOptions> Options = new List<CommandLineOptions>();
            public Exception Failure;

            public Task Run(LoggingScope parentScope, CommandLineOptions opts)
            {
                Options.Add(opts);
                return Failure == null ? Task.CompletedTask : Task.FromException(Failure);
            }
        }
    }
}
