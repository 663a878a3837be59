using System;
using UiPath.DatabaseMask;
using Xunit;

namespace Enterprise.Tests.P320
{
    public class MaskAttributeTests
    {
        [Fact]
        public void Negative_prefix_or_suffix_and_empty_padding_are_refused()
        {
            Assert.Equal("Prefix cannot be negative", Assert.Throws<ArgumentException>(() => new MaskAttribute { Prefix = -1 }).Message);
            Assert.Equal("Suffix cannot be negative", Assert.Throws<ArgumentException>(() => new MaskAttribute { Suffix = -1 }).Message);
            Assert.Equal("Padding cannot be empty", Assert.Throws<ArgumentException>(() => new MaskAttribute { Padding = "" }).Message);
        }
    }
}
