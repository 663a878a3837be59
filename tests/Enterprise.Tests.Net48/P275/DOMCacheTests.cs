extern alias P084;

using System.Linq;
using P084::UiPath.Semantic.Activities.Services;
using P084::UiPath.Semantic.Activities.Services.Js;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>The page's elements indexed by their parents, walked down from one element.</summary>
    public class DOMCacheTests
    {
        [Fact]
        public void GetChildren_DescendsOnlyThroughChildrenThatPassTheRecursiveFilterAtEveryLevel()
        {
            var form = new WebElementData { ElementExtractionId = "form", Tag = "form" };
            var group = new WebElementData { ElementExtractionId = "group", ParentElementExtractionId = "form", Tag = "div" };
            var table = new WebElementData { ElementExtractionId = "table", ParentElementExtractionId = "group", Tag = "table" };
            var cell = new WebElementData { ElementExtractionId = "cell", ParentElementExtractionId = "table", Tag = "td" };
            var cache = new DOMCache { Elements = new[] { form, group, table, cell } };

            Assert.Equal(new[] { "group", "table" }, cache.GetChildren(form, null, e => e.Tag != "table").Select(e => e.ElementExtractionId));
        }
    }
}
