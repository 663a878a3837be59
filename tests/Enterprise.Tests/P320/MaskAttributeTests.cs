using System;
using System.Reflection;
using UiPath.DatabaseMask;
using Xunit;

namespace Enterprise.Tests.P320
{
    public class MaskAttributeTests
    {
        private class Customer
        {
            [Mask(MaskType.CustomString, Prefix = 2, Padding = "xxx", Suffix = 1)]
            public string Phone { get; set; }

            [Mask]
            public string Name { get; set; }
        }

        [Fact]
        public void A_member_carries_its_declared_mask()
        {
            var phone = typeof(Customer).GetProperty(nameof(Customer.Phone)).GetCustomAttribute<MaskAttribute>();
            Assert.Equal((MaskType.CustomString, 2, "xxx", 1), (phone.Type, phone.Prefix, phone.Padding, phone.Suffix));
            Assert.Equal(MaskType.Default, typeof(Customer).GetProperty(nameof(Customer.Name)).GetCustomAttribute<MaskAttribute>().Type);
        }

        [Fact]
        public void Negative_prefix_or_suffix_and_empty_padding_are_refused()
        {
            Assert.Equal("Prefix cannot be negative", Assert.Throws<ArgumentException>(() => new MaskAttribute { Prefix = -1 }).Message);
            Assert.Equal("Suffix cannot be negative", Assert.Throws<ArgumentException>(() => new MaskAttribute { Suffix = -1 }).Message);
            Assert.Equal("Padding cannot be empty", Assert.Throws<ArgumentException>(() => new MaskAttribute { Padding = "" }).Message);
        }
    }
}
