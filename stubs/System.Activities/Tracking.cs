// Stand-in for the workflow runtime's tracking contract: the participant that a host adds to a
// workflow run to receive its tracking records. No runtime here sends records.
namespace System.Activities.Tracking
{
    public abstract class TrackingRecord
    {
    }

    public abstract class TrackingParticipant
    {
        /// <summary>Receives one record of the run, within the timeout.</summary>
        protected internal abstract void Track(TrackingRecord record, TimeSpan timeout);
    }
}
