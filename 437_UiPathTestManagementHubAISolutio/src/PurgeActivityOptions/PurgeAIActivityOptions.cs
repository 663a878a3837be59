/*
 * Sets how long AI activities are kept before they are purged, for each object type.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.AISolutions.Abstractions.PurgeActivityOptions
{
    public abstract class PurgeAIActivityOptions
    {
        /// <summary>
        /// The default retention is 90 days. A subclass can shorten it, and it must name the object
        /// type the period applies to.
        /// </summary>
        public virtual int ExpirationInDays => 90;

        public abstract ObjectType ObjectType { get; }
    }

    /// <summary>
    /// Activities tied to requirements, which are test-case generation activities, expire after 7
    /// days.
    /// </summary>
    public sealed class PurgeGenerateTestCaseOptions : PurgeAIActivityOptions
    {
        public override int ExpirationInDays => 7;

        public override ObjectType ObjectType => ObjectType.Requirement;
    }
}
