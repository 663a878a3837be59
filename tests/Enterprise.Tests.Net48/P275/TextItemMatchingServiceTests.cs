extern alias P084;

using System;
using System.Threading;
using System.Threading.Tasks;
using P084::UiPath.Semantic.Activities.Models;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Contracts;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>Picking the option of a list that a value stands for: local comparisons first, then the semantic matcher.</summary>
    public class TextItemMatchingServiceTests
    {
        [Fact]
        public async Task TryGetItemToSelect_PicksTheItemWhoseTextMatchesWithoutAskingTheMatcher()
        {
            var matcher = new ValueMatcher(_ => throw new InvalidOperationException("not asked"));
            var service = new TextItemMatchingService(matcher, null);
            var items = new[] { Tuple.Create(1, "Red"), Tuple.Create(2, " green ") };

            var item = await service.TryGetItemToSelectAsync(items, i => i.Item2, "GREEN", CancellationToken.None);

            Assert.Equal(2, item.Item1);
            Assert.Equal(0, matcher.Calls);
        }

        [Fact]
        public void GetNonSemanticMatch_PrefersExactThenCaseInsensitiveThenTrimmedMatches()
        {
            var service = new TextItemMatchingService(new ValueMatcher(_ => null), null);

            Assert.Equal("ABC", service.GetNonSemanticMatch("ABC", new[] { "abc", "ABC" }));
            Assert.Equal("abc", service.GetNonSemanticMatch("ABC", new[] { " ABC ", "abc" }));
            Assert.Equal(" ABC ", service.GetNonSemanticMatch("ABC", new[] { " ABC ", "x" }));
            Assert.Equal(" abc ", service.GetNonSemanticMatch("ABC", new[] { " abc ", "x" }));
            Assert.Null(service.GetNonSemanticMatch("ABC", new[] { "AB C" }));
        }

        [Fact]
        public async Task GetSemanticMatch_AsksTheMatcherWhenNoOptionMatchesAndTurnsEmptyOrFailedAnswersIntoNone()
        {
            var request = new ValueMatchingRequest { Value = "United States", Options = new[] { "USA", "Canada" } };

            Assert.Equal("USA", await new TextItemMatchingService(new ValueMatcher(_ => "USA"), null).GetSemanticMatchAsync(request, CancellationToken.None));
            Assert.Null(await new TextItemMatchingService(new ValueMatcher(_ => string.Empty), null).GetSemanticMatchAsync(request, CancellationToken.None));
            Assert.Null(await new TextItemMatchingService(new ValueMatcher(_ => throw new TimeoutException()), null).GetSemanticMatchAsync(request, CancellationToken.None));
            Assert.Null(await new TextItemMatchingService(new ValueMatcher(_ => "Mexico"), null)
                .TryGetItemToSelectAsync(request.Options, o => o, request.Value, CancellationToken.None));
        }

        private sealed class ValueMatcher : IValueMatchingService
        {
            private readonly Func<ValueMatchingRequest, string> _answer;

            public ValueMatcher(Func<ValueMatchingRequest, string> answer) => _answer = answer;

            public int Calls { get; private set; }

            public Task<string> GetAsync(ValueMatchingRequest request, CancellationToken token)
            {
                Calls++;
                return Task.FromResult(_answer(request));
            }
        }
    }
}
