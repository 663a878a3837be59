using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Notification.Common.Domain.Constants;
using Notification.Common.Domain.EmailSchedule;
using Notification.Common.Domain.Guards;
using Notification.Common.Domain.Models;
using Notification.Common.Domain.RequestContracts.Publication;
using UiPath.SharedKernel.Guards;
using Xunit;
using CronSchedule = Notification.Common.Domain.ValueObjects.ScheduleType;

namespace Enterprise.Tests.P435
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
        public void V2_request_is_checked_against_its_annotations_and_keeps_one_correlation_id()
        {
            var request = new BasePublicationV2Request { TopicName = "Jobs.Faulted", AccountId = Guid.NewGuid() };
            Assert.Empty(Validate(request));
            Assert.Equal(request.GetCorrelationId(), request.GetCorrelationId());
            Assert.NotEqual(request.GetCorrelationId(), new BasePublicationV2Request().GetCorrelationId());

            request.TopicName = null;
            request.Message = new string('m', 2001);
            request.RedirectionUrl = "ftp-less text";
            request.Recipients = null;
            var failed = Validate(request).SelectMany(r => r.MemberNames).OrderBy(n => n);
            Assert.Equal(new[] { "Message", "Recipients", "RedirectionUrl", "TopicName" }, failed);
        }

        [Fact]
        public void Email_schedule_maps_between_cron_keys_and_stored_numbers()
        {
            Assert.Equal((int)ScheduleType.TenMins, "0 */10 * ? * *".ToScheduleTypeEnum());
            Assert.Equal((int)ScheduleType.ThirtyMins, "0 */30 * ? * *".ToScheduleTypeEnum());
            Assert.Equal((int)ScheduleType.TwentyFourHrs, "0 0 0 * * ?".ToScheduleTypeEnum());
            Assert.Equal((int)ScheduleType.TwelveHrs, "0 0 */12 ? * *".ToScheduleTypeEnum());
            Assert.Equal((int)ScheduleType.TwelveHrs, ((string)null).ToScheduleTypeEnum());

            foreach (var cron in new[] { CronSchedule.TenMins, CronSchedule.ThirtyMins, CronSchedule.TwelveHrs, CronSchedule.TwentyFourHrs })
            {
                Assert.Equal(cron.ToString(), cron.ToString().ToScheduleTypeEnum().ToScheduleTypeCron());
            }

            Assert.Equal(CronSchedule.TwelveHrs.ToString(), 7.ToScheduleTypeCron());
        }

        [Fact]
        public void Guards_reject_ids_outside_the_allowed_lists_with_the_message_constants()
        {
            IGuardClause guard = null;
            var known = Guid.NewGuid();
            var allowed = new[] { known };

            guard.IsValidTenant(null, null);
            guard.IsValidTenant(known, allowed);
            Assert.Equal(MessageConstants.InvalidTenantId, Assert.Throws<ArgumentException>(() => guard.IsValidTenant(Guid.NewGuid(), allowed)).Message);
            Assert.Throws<ArgumentException>(() => guard.IsValidTenant(known, null));

            guard.IsValidPublisher(known, allowed);
            Assert.Equal(MessageConstants.InvalidPublisherId, Assert.Throws<ArgumentException>(() => guard.IsValidPublisher(Guid.NewGuid(), allowed)).Message);
            Assert.Throws<ArgumentException>(() => guard.IsValidPublisher(known, null));

            guard.IsValidTopic(known, allowed);
            Assert.Equal(MessageConstants.InvalidTopicId, Assert.Throws<ArgumentException>(() => guard.IsValidTopic(Guid.NewGuid(), null)).Message);
        }
    }
}
