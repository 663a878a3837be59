using System.Linq;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using Newtonsoft.Json;
using Xunit;

namespace Enterprise.Tests.P157
{
    public class ExecutorCommandSplittingTests
    {
        [Fact]
        public void SplitsPastTheLimitAndJoinsChunksInIndexOrderWhateverTheirArrival()
        {
            var splitter = new ExecutorCommandSplitter();
            Assert.False(splitter.ShouldSplit(new string('a', ExecutorCommandSplitter.MaxMessageSizeInChars)));
            Assert.True(splitter.ShouldSplit(new string('a', ExecutorCommandSplitter.MaxMessageSizeInChars + 1)));

            var json = new string('a', 15_000) + new string('b', 15_000) + "c";
            var parts = splitter.Split(ExecutorCommandType.GetLocals, json).ToList();
            Assert.Equal(new[] { 15_000, 15_000, 1 }, parts.Select(p => p.PartialRawData.Length));
            Assert.All(parts, p => Assert.Equal(3, p.Count));
            Assert.Single(parts.Select(p => p.CorrelationId).Distinct());

            var joiner = new ExecutorCommandJoiner();
            ReconstructedExecutorCommand full = null;
            var joined = parts.AsEnumerable().Reverse()
                .Select(p => joiner.TryJoin(ExecutorCommandType.PartialCommand, JsonConvert.SerializeObject(p), out full))
                .ToList();
            Assert.Equal(new[] { false, false, true }, joined);
            Assert.Equal(ExecutorCommandType.GetLocals, full.ExecutorCommandType);
            Assert.Equal(json, full.FullJson);
        }

        [Fact]
        public void WholeCommandPassesThroughAndEmptyPayloadIsOneChunk()
        {
            Assert.True(new ExecutorCommandJoiner().TryJoin(ExecutorCommandType.Alive, "{\"Id\":1}", out var full));
            Assert.Equal(ExecutorCommandType.Alive, full.ExecutorCommandType);
            Assert.Equal("{\"Id\":1}", full.FullJson);

            var part = Assert.Single(new ExecutorCommandSplitter().Split(ExecutorCommandType.Alive, ""));
            Assert.Equal(1, part.Count);
        }
    }
}
