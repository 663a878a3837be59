/*
 * A plain value struct that groups a transaction's execution time, priority and review status.
 */
namespace UiPath.Core.Activities
{
    internal struct SetQueueItemStatusData
    {
        public double TransactionExecutionTime;

        public string Priority;

        public string ReviewStatus;
    }
}
