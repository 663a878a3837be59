using System;
using System.Activities.Tracking;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Plugin.Api;
using Xunit;

namespace Enterprise.Tests.P362
{
    public class SynchronizedTrackingParticipantTests
    {
        private class Record : TrackingRecord
        {
        }

        private class Participant : SynchronizedTrackingParticipant
        {
            private static int _inside;
            public static int MostInside;
            public int Tracked;
            public bool Fail { get; set; }

            public void Receive(TrackingRecord record) => Track(record, TimeSpan.FromSeconds(1));

            protected override void OnTrack(TrackingRecord record, TimeSpan timeout)
            {
                var inside = Interlocked.Increment(ref _inside);
                MostInside = Math.Max(MostInside, inside);
                Thread.Sleep(1);
                Tracked++;
                Interlocked.Decrement(ref _inside);
                if (Fail)
                {
                    throw new InvalidOperationException("handler failed");
                }
            }
        }

        [Fact]
        public void RecordsOfAllParticipantsAreTrackedOneAtATimeAndFailuresDontReachTheRun()
        {
            var first = new Participant();
            var second = new Participant { Fail = true };

            Parallel.For(0, 40, i => (i % 2 == 0 ? first : second).Receive(new Record()));

            Assert.Equal(1, Participant.MostInside);
            Assert.Equal(20, first.Tracked);
            Assert.Equal(20, second.Tracked);
        }
    }
}
