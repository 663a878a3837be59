using System;
using System.Collections.Generic;
using System.IO;
using CommandLine;
using UiPath.CommandLine;
using Xunit;

namespace Enterprise.Tests.P346
{
    public class RobotVerbTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("p346").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        private static Verb Parse(params string[] args)
            => (Verb)((Parsed<object>)new Parser(s => s.HelpWriter = null)
                .ParseArguments(args, typeof(PackVerb), typeof(TraceVerb), typeof(PiP), typeof(ChildSession))).Value;

        [Fact]
        public void Verbs_ParseTheirOptions_AndTheSwitchVerbsNeedExactlyOneSwitch()
        {
            var pack = Assert.IsType<PackVerb>(Parse("pack", "p/project.json", "-o", "out", "-v", "1.0.1"));
            Assert.Equal(("p/project.json", "out", "1.0.1"), (pack.ProjectFilePath, pack.DestinationFolder, pack.Version));
            Assert.True(pack.IsValid);

            Assert.True(Parse("trace", "--enableLowLevel").IsValid);
            Assert.False(Parse("trace", "--enableLowLevel", "--disableLowLevel").IsValid);
            Assert.False(Parse("pip").IsValid);
            Assert.True(Parse("pip", "--disable").IsValid);
            Assert.True(Parse("childsession", "--enable").IsValid);
            Assert.False(Parse("childsession").IsValid);
        }

        [Fact]
        public void PackProject_WithoutThePublishingTool_Throws()
        {
            var e = Assert.Throws<InvalidOperationException>(() => new StudioCliWrapper().PackProject("project.json", _dir, null));
            Assert.False(string.IsNullOrEmpty(e.Message));
        }

        [Fact]
        public void FilterLogs_KeepsTheRecordsOfTheLevelsInsideTheTimeRange_WithTheirFollowingLines()
        {
            File.WriteAllText(Path.Combine(_dir, "Robot1.log"),
                "preamble\n" +
                "2024-01-01T10:00:00 => [Info] [Robot] [1] early\n" +
                "2024-01-01T11:00:00 => [Error] [Robot] [1] failed\n" +
                "  stack line\n" +
                "2024-01-01T11:30:00 => [Info] [Robot] [1] middle\n" +
                "2024-01-01T13:00:00 => [Error] [Robot] [1] late\n");
            File.WriteAllText(Path.Combine(_dir, "Other.log"), "2024-01-01T11:00:00 => [Error] [Robot] [1] not a robot log\n");
            var output = Path.Combine(_dir, "out.txt");
            var from = new DateTime(2024, 1, 1, 10, 30, 0);
            var to = new DateTime(2024, 1, 1, 12, 0, 0);

            using (var writer = new StreamWriter(output))
            {
                LogFilter.FilterLogs(_dir, writer, new List<string> { "ERROR" }, from, to);
            }

            Assert.Equal(new[] { "2024-01-01T11:00:00 => [Error] [Robot] [1] failed", "  stack line" }, File.ReadAllLines(output));

            using (var writer = new StreamWriter(output))
            {
                LogFilter.FilterLogs(_dir, writer, new List<string>(), from, to);
            }

            Assert.Equal(3, File.ReadAllLines(output).Length);
        }
    }
}
