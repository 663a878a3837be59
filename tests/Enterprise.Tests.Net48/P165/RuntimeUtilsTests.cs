using System.Collections.Generic;
using UiPath.ActivityCompiler.Runtime;
using Xunit;

namespace Enterprise.Tests.P165
{
    // The compiled activities' base (GeneratedActivity) needs the workflow runtime, which Mono
    // doesn't have; its collection helper runs here.
    public class RuntimeUtilsTests
    {
        [Fact]
        public void AddRangeAppendsEachItemInOrder()
        {
            ICollection<string> variables = new List<string> { "first" };

            variables.AddRange(new[] { "second", "third" });

            Assert.Equal(new[] { "first", "second", "third" }, variables);
        }
    }
}
