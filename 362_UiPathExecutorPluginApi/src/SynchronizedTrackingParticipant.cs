/*
 * Serializes tracking across every participant derived from this class: the sealed Track takes one
 * shared lock, runs the subclass's OnTrack, and stops exceptions from leaving Track.
 */
using System;
using System.Activities.Tracking;
using UiPath.Shared;

namespace UiPath.Executor.Plugin.Api
{
    public abstract class SynchronizedTrackingParticipant : TrackingParticipant
    {
        /// <summary>
        /// Static, so one lock covers all instances of all subclasses, not each participant
        /// separately.
        /// </summary>
        private static readonly object _trackingLock = new();

        protected sealed override void Track(TrackingRecord record, TimeSpan timeout)
        {
            try
            {
                lock (_trackingLock)
                {
                    OnTrack(record, timeout);
                }
            }
            catch (Exception ex)
            {
                // The exception is passed to Trace and not rethrown.
                ex.Trace();
            }
        }

        protected abstract void OnTrack(TrackingRecord record, TimeSpan timeout);
    }
}
