/*
 * Guard extensions that throw ArgumentException when an id is not found in a supplied list of
 * allowed ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.SharedKernel.Guards;

namespace Notification.Common.Domain.Guards;

public static class GuardEnsureCommonExtensions
{
    public static void IsValidTenant(this IGuardClause g, Guid? tenantId, IEnumerable<Guid> tenantIds)
    {
        // A null tenant id always passes without checking the list.
        if (!tenantId.HasValue)
        {
            return;
        }

        // A null list throws, and Count scans the whole list even after a match; for example, id B
        // in {A, B} counts 1 and passes.
        if (tenantIds == null || tenantIds.Count(x => x.Equals(tenantId)) == 0)
        {
            throw new ArgumentException("Invalid tenant Id.");
        }
    }

    public static void IsValidPublisher(this IGuardClause g, Guid publisherId, IEnumerable<Guid> publisherIds)
    {
        // A null list or zero matches throws, with no null skip because the id is never null.
        if (publisherIds == null || publisherIds.Count(x => x.Equals(publisherId)) == 0)
        {
            throw new ArgumentException("Invalid publisher Id.");
        }
    }

    public static void IsValidTopic(this IGuardClause g, Guid topicId, IEnumerable<Guid> topicIds)
    {
        if (topicIds == null || topicIds.Count(x => x.Equals(topicId)) == 0)
        {
            throw new ArgumentException("Invalid topic Id.");
        }
    }
}
