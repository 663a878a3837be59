/*
 * Guard-clause extensions throw ArgumentException when an identifier is not in a supplied set of
 * allowed identifiers. Each one extends IGuardClause without using that instance, and tests
 * membership by counting equal elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.SharedKernel.Guards;

namespace Notification.Common.Domain.Guards
{
    public static class GuardEnsureCommonExtensions
    {
        public static void IsValidTenant(this IGuardClause g, Guid? tenantId, IEnumerable<Guid> tenantIds)
        {
            // A null tenant passes without the list being checked.
            if (tenantId == null)
                return;
          
            // A null list also throws. For example, a set tenantId with a null tenantIds fails
            // here.
            if (tenantIds == null || tenantIds.Count(x => x.Equals(tenantId)) == 0)
                throw new ArgumentException($"Invalid tenant Id.");
        }

        public static void IsValidPublisher(this IGuardClause g, Guid publisherId, IEnumerable<Guid> publisherIds)
        {
            if (publisherIds == null || publisherIds.Count(x => x.Equals(publisherId)) == 0)
                throw new ArgumentException($"Invalid publisher Id.");
        }

        public static void IsValidTopic(this IGuardClause g, Guid topicId, IEnumerable<Guid> topicIds)
        {
            if (topicIds == null || topicIds.Count(x => x.Equals(topicId)) == 0)
                throw new ArgumentException($"Invalid topic Id.");
        }
    }
}
