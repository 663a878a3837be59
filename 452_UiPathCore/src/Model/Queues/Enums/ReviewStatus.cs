/*
 * Review states of an item; None is 0, so it is the default.
 */
namespace UiPath.Core.Model.Queues.Enums
{
    public enum ReviewStatus
    {
        None = 0,
        InReview,
        Verified,
        Retried
    }
}
