extern alias NotificationDomain162;
using System;
using NotificationDomain162::Notification.Common.Domain.Guards;
using UiPath.SharedKernel.Guards;
using Xunit;

namespace Enterprise.Tests.P162
{
    public class GuardTests
    {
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
