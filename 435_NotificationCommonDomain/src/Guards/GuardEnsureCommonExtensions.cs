/*
 * Guard clause extensions that throw ArgumentException when an identifier is not in a supplied
 * list of allowed identifiers. A null list counts as no match.
 */
using UiPath.SharedKernel.Guards;

namespace Notification.Common.Domain.Guards;

public static class GuardEnsureCommonExtensions
{
    public static void IsValidTenant(this IGuardClause g, Guid? tenantId, IEnumerable<Guid> tenantIds)
    {
        // A missing tenant id passes without any look at the list.
        if (!tenantId.HasValue)
        {
            return;
        }

        // Count scans the whole sequence. Any count above zero passes, so duplicates in the list
        // are harmless.
        if (tenantIds is null || tenantIds.Count(x => x.Equals(tenantId)) == 0)
        {
            throw new ArgumentException("Invalid tenant Id.");
        }
    }

    public static void IsValidPublisher(this IGuardClause g, Guid publisherId,
        IEnumerable<Guid> publisherIds)
    {
        if (publisherIds is null || publisherIds.Count(x => x.Equals(publisherId)) == 0)
        {
            throw new ArgumentException("Invalid publisher Id.");
        }
    }

    public static void IsValidTopic(this IGuardClause g, Guid topicId, IEnumerable<Guid> topicIds)
    {
        if (topicIds is null || topicIds.Count(x => x.Equals(topicId)) == 0)
        {
            throw new ArgumentException("Invalid topic Id.");
        }
    }
}
