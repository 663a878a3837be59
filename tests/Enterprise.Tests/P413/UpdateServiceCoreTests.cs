using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UiPath.UpdateService.Core.Helpers;
using UiPath.UpdateService.Core.Services.Impl;
using UiPath.UpdateService.Core.Storage.Impl;
using UiPath.UpdateService.Core.Utils;
using Xunit;

namespace Enterprise.Tests.P413
{
    public class UpdateServiceCoreTests
    {
        [Fact]
        public void TruncateStringToNrBites_KeepsLongestPrefixThatFitsInUtf16Bytes()
        {
            Assert.Equal("ab", "abc".TruncateStringToNrBites(4));
            Assert.Equal("abc", "abc".TruncateStringToNrBites(ExceptionUtils.MaxLiteDbStringInBytes));
        }

        [Fact]
        public void ExceptionMessages_JoinInnerExceptionsAndFlattenAggregates()
        {
            var nested = new InvalidOperationException("outer", new ArgumentException("inner"));
            Assert.Equal("outer\r\nInnerException: inner", nested.GetExceptionMessages());

            var aggregate = new AggregateException(new Exception("first"), new Exception("second"));
            var flattened = aggregate.FlattenedMessage();
            Assert.StartsWith($"ExceptionType: {typeof(AggregateException)}{Environment.NewLine}", flattened);
            Assert.Contains("first" + Environment.NewLine, flattened);
            Assert.Contains("second" + Environment.NewLine, flattened);
            Assert.DoesNotContain("One or more errors", flattened);
        }

        [Theory]
        [InlineData("short", 10, "short")]
        [InlineData("hello big world", 12, "hello big...")]
        [InlineData("abcdefghijkl", 8, "abcde...")]
        [InlineData("  ", 8, "...")]
        public void TruncateAtWord_CutsAtLastDelimiterThatFitsElseHard(string value, int max, string expected)
        {
            Assert.Equal(expected, value.TruncateAtWord(max));
        }

        [Fact]
        public void JsonParser_IgnoresTypeNamesBothWays()
        {
            Assert.Equal("{\"Name\":\"a\",\"Count\":2}", JsonParser.SimpleSerializeObject(new ProcessData { Name = "a", Count = 2 }));
            var data = JsonParser.DeserializeObject<object>("{\"$type\":\"System.IO.FileInfo, System.IO.FileSystem\",\"fileName\":\"x\"}");
            Assert.IsNotType<FileInfo>(data);
        }

        [Fact]
        public void ProcessSpy_CountsRunningProcessesAndLeavesOutMissingNames()
        {
            var self = Process.GetCurrentProcess().ProcessName;

            var result = new ProcessSpy().GetProcessDataByNames(new[] { self, "no-such-process-p413" });

            var entry = Assert.Single(result);
            Assert.Equal(self, entry.Name);
            Assert.True(entry.Count >= 1);
        }

        [Fact]
        public async Task MsiInstallationResult_RunsProcessOnceReadsItsLogAndDeletesItOnDispose()
        {
            var log = Path.Combine(Path.GetTempPath(), $"p413_{Guid.NewGuid():N}.log");
            var process = new Process { StartInfo = new ProcessStartInfo("/bin/sh", $"-c \"echo installed > '{log}'; exit 3\"") { UseShellExecute = false } };
            var result = new MsiInstallationResult(new UpdatableProduct { LogsFilePath = log }, process);
            try
            {
                Assert.Null(result.InstallLog);
                Assert.Same(result.ProcessTask, result.ProcessTask);
                await result.ProcessTask;

                Assert.Equal(3, result.ExitCode);
                Assert.Equal("installed", result.InstallLog.ReadToEnd().Trim());
            }
            finally
            {
                result.Dispose();
                process.Dispose();
            }

            Assert.False(File.Exists(log));
        }
    }
}
