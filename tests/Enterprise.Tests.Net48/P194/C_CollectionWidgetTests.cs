using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The collection widget: a collection expression is split into the items it shows, and the edited items are written back.</summary>
    public class C_CollectionWidgetTests
    {
        [Fact]
        public void A_CSharp_list_is_split_into_its_items_and_the_items_written_back_read_the_same()
        {
            var parser = new CSharpCollectionExpressionParser();

            Assert.True(parser.TryParse("new List<string>() { \"a\", name, new InArgument<string>(other) }", out var items));
            Assert.Equal(new[] { "\"a\"", "name", "other" }, items.ToArray());

            var written = parser.GetCollectionExpression(typeof(List<int>), new[] { "1", "2" });
            Assert.True(parser.TryParse(written, out var again));
            Assert.Equal(new[] { "1", "2" }, again.ToArray());
        }

        [Fact]
        public void A_Visual_Basic_array_is_split_into_its_items_and_the_items_written_back_read_the_same()
        {
            var parser = new VisualBasicCollectionExpressionParser();

            Assert.True(parser.TryParse("New String() {\"a\", name}", out var items));
            Assert.Equal(new[] { "\"a\"", "name" }, items.ToArray());

            var written = parser.GetCollectionExpression(typeof(int[]), new[] { "1", "2" });
            Assert.True(parser.TryParse(written, out var again));
            Assert.Equal(new[] { "1", "2" }, again.ToArray());
        }

        [Theory]
        [InlineData("new List<int>()")]
        [InlineData("name")]
        public void An_expression_without_a_collection_initializer_is_not_edited_as_a_list(string expression)
        {
            Assert.False(new CSharpCollectionExpressionParser().TryParse(expression, out var items));
            Assert.Empty(items);
            Assert.True(new CSharpCollectionExpressionParser().TryParse("", out _));
        }
    }
}
