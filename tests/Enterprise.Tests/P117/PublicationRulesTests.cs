extern alias NotificationDomain117;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NotificationDomain117::Notification.Common.Domain.Guards;
using NotificationDomain117::Notification.Common.Domain.RequestContracts.Publication;
using UiPath.SharedKernel.Guards;
using Xunit;

namespace Enterprise.Tests.P117
{
    public class PublicationRulesTests
    {
        private static List<ValidationResult> Validate(object request)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(request, new ValidationContext(request), results, true);
            return results;
        }

        [Fact]
        public void V1_request_is_checked_against_its_annotations()
        {
            var request = new BasePublicationV1Request { TopicName = "Jobs.Faulted", Target = "user-1", AccountId = Guid.NewGuid() };
            Assert.Empty(Validate(request));

            request.TopicName = new string('t', 51);
            request.RedirectionUrl = "not a url";
            request.Target = null;
            var failed = Validate(request);
            Assert.Equal(new[] { "RedirectionUrl", "Target", "TopicName" }, failed.SelectMany(r => r.MemberNames).OrderBy(n => n));
        }

        [Fact]
        public void Guards_reject_ids_outside_the_allowed_lists()
        {
            IGuardClause guard = null;
            var known = Guid.NewGuid();
            var allowed = new[] { known };

            guard.IsValidTenant(null, null);
            guard.IsValidTenant(known, allowed);
            Assert.Equal("Invalid tenant Id.", Assert.Throws<ArgumentException>(() => guard.IsValidTenant(Guid.NewGuid(), allowed)).Message);
            Assert.Throws<ArgumentException>(() => guard.IsValidTenant(known, null));

            guard.IsValidPublisher(known, allowed);
            Assert.Equal("Invalid publisher Id.", Assert.Throws<ArgumentException>(() => guard.IsValidPublisher(Guid.NewGuid(), allowed)).Message);
            Assert.Throws<ArgumentException>(() => guard.IsValidPublisher(known, null));

            guard.IsValidTopic(known, allowed);
            Assert.Equal("Invalid topic Id.", Assert.Throws<ArgumentException>(() => guard.IsValidTopic(Guid.NewGuid(), new Guid[0])).Message);
        }
    }
}
