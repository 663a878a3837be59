extern alias P084;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using P084::UiPath.Semantic.Activities.Models;
using UiPath.ClipboardAI.Services;
using UiPath.UIAutomationNext.Logger;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>The session's copies: newest first, at most the given number; one copied again from the history moves to the front.</summary>
    public class SchemaHistoryProviderTests
    {
        private readonly List<string> _removed = new List<string>();
        private readonly SchemaHistoryProvider _history;

        public SchemaHistoryProviderTests()
        {
            _history = new SchemaHistoryProvider(null, null, new Mock<ITaggedLoggerFactory> { DefaultValue = DefaultValue.Mock }.Object, null, null, 2);
            _history.EntryRemoved += (_, e) => _removed.Add(e.HistoryEntryId);
        }

        [Fact]
        public async Task A_detected_copy_goes_in_front_the_oldest_goes_past_the_limit_and_a_copy_from_the_history_moves_to_the_front()
        {
            var a = new IndicateElementData();
            var b = new IndicateElementData();
            var c = new IndicateElementData();
            foreach (var data in new[] { a, b, c })
            {
                await _history.PrependAsync(new Context(data));
            }

            Assert.Equal(new[] { c.Id, b.Id }, _history.History.Select(e => e.Id));
            Assert.Equal(new[] { a.Id }, _removed);

            var again = await _history.IndicateEntryAsync(b.Id);
            Assert.True(again.IsFromHistory);
            await _history.PrependAsync(new Context(again));
            Assert.Equal(new[] { b.Id, c.Id }, _history.History.Select(e => e.Id));
        }

        [Fact]
        public async Task A_copy_without_a_schema_or_with_an_error_is_not_kept_and_an_unknown_entry_indicates_nothing()
        {
            await _history.PrependAsync(new Context(new IndicateElementData(), withSchema: false));
            await _history.PrependAsync(new Context(new IndicateElementData(), error: new InvalidOperationException()));

            Assert.Empty(_history.History);
            Assert.Null(await _history.IndicateEntryAsync("unknown"));
        }

        private sealed class Context : ISchemaContext
        {
            public Context(IndicateElementData data, bool withSchema = true, Exception error = null)
            {
                IndicateData = data;
                Schema = withSchema ? new Schema(DetectionType.Pdf) : null;
                Exception = error;
            }

            public Schema Schema { get; }

            public IndicateElementData IndicateData { get; }

            public Exception Exception { get; }

            public DetectionTypeData DetectionTypeData => null;

            public bool IsConfirmed => true;

            public void Dispose()
            {
            }
        }
    }
}
