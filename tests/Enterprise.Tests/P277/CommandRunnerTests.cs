using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P277
{
    public class CommandRunnerTests : IDisposable
    {
        private readonly CliHarness _cli = new();

        public void Dispose() => _cli.Dispose();

        [Fact]
        public async Task HelpAndVersion_ReturnZero_AnUnknownCommandReturnsOne()
        {
            Assert.Equal(0, await CliHarness.Run("help"));
            Assert.Equal(0, await CliHarness.Run("--version"));
            Assert.Equal(1, await CliHarness.Run("nosuchverb"));
            Assert.Equal(1, await CliHarness.Run("package", "nosuchverb"));
        }

        [Fact]
        public async Task CapturedCommand_RunsFromItsJsonFile()
        {
            var project = _cli.Project(version: "1.0.0");
            var output = Path.Combine(_cli.Dir, "out");
            var captured = Path.Combine(_cli.Dir, "pack.json");

            Assert.Equal(0, await CliHarness.Run("package", "pack", project, "-o", output, "-v", "1.5.0", "--disableBuiltInNugetFeeds", "--captureCommandToJsonFile", captured));
            Assert.False(Directory.Exists(output));
            var json = JObject.Parse(File.ReadAllText(captured));
            Assert.Equal("PackOptions", json["type"]!.ToString());
            ((JObject)json["options"]!).Remove("captureCommandToJsonFile");
            File.WriteAllText(captured, json.ToString());

            Assert.Equal(0, await CliHarness.Run("run", captured));
            Assert.True(File.Exists(Path.Combine(output, "Proj.1.5.0.nupkg")));
        }

        [Fact]
        public async Task RunFile_WithAnUnknownTypeOrNoOptions_Fails()
        {
            var file = Path.Combine(_cli.Dir, "args.json");
            File.WriteAllText(file, @"{ ""type"": ""NoSuchOptions"", ""options"": {} }");
            Assert.Equal(1, await CliHarness.Run("run", file));

            File.WriteAllText(file, @"{ ""type"": ""PackOptions"" }");
            Assert.Equal(1, await CliHarness.Run("run", file));

            Assert.Equal(1, await CliHarness.Run("run", Path.Combine(_cli.Dir, "none.json")));
        }
    }
}
