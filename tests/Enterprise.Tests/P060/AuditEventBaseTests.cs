using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Entities;
using Xunit;

namespace Enterprise.Tests.P060
{
    public class AuditEventBaseTests
    {
        [Fact]
        public void An_audit_record_needs_its_type_source_and_target_and_bounded_texts()
        {
            var record = new AuditEventBase { EventType = "Package.Create", EventDetails = new string('x', 4001), ActorName = new string('a', 256) };
            var results = new List<ValidationResult>();

            Assert.False(Validator.TryValidateObject(record, new ValidationContext(record), results, validateAllProperties: true));

            Assert.Equal(new[] { "EventDetails", "EventSource", "EventTarget" }, results.SelectMany(r => r.MemberNames).OrderBy(n => n));
        }
    }
}
