using UiPath.Platform.UnifiedAudit.Common.Core.Events;
using UiPath.Platform.UnifiedAudit.Common.Core.Extensions;
using Xunit;

namespace Enterprise.Tests.P424
{
    public class UnifiedAuditCommonTests
    {
        [Theory]
        [InlineData("{\"a\":1}", true)]
        [InlineData("{\"a\":", false)]
        [InlineData(null, false)]
        public void IsJson_tells_valid_json_from_anything_else(string text, bool expected)
        {
            Assert.Equal(expected, text.IsJson());
        }

        [Fact]
        public void Event_type_appends_its_version_only_when_set()
        {
            Assert.Equal("Login.2", new AuditEventType { Name = "Login", Version = 2 }.Type);
            Assert.Equal("Login", new AuditEventType { Name = "Login" }.Type);
        }
    }
}
