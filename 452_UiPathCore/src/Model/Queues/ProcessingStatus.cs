/*
 * Processing states; New is 0 and therefore the default value.
 */
namespace UiPath.Core.Model.Queues
{
    public enum ProcessingStatus
    {
        New,
        InProgress,
        Failed,
        Successful,
        Abandoned,
        Retried
    }
}
