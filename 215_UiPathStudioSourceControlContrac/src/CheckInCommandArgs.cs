/*
 * Settable check-in command options that can be seeded from another instance. The copying
 * constructor and CopyFrom share one path, so a null source leaves every property at its default.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class CheckInCommandArgs : ICheckInCommandArgs
    {
        public CheckInCommandArgs()
        {
        }

        /// <summary>
        /// Passing null, or omitting the argument, gives all defaults, because CopyFrom returns
        /// early on null.
        /// </summary>
        public CheckInCommandArgs(ICheckInCommandArgs other = null)
        {
            CopyFrom(other);
        }

        public bool SurpressFeedbackOnNoChanges { get; set; }

        public string CommitMessage { get; set; }

        public string Title { get; set; }

        public bool ThrowOnCancel { get; set; }

        public bool ThrowOnNoChanges { get; set; }

        /// <summary>
        /// Overwrites all five properties from the source without merging, so a null message or a
        /// false flag in the source replaces whatever was set here.
        /// </summary>
        public void CopyFrom(ICheckInCommandArgs other)
        {
            if (other == null)
            {
                return;
            }

            CommitMessage = other.CommitMessage;
            SurpressFeedbackOnNoChanges = other.SurpressFeedbackOnNoChanges;
            ThrowOnCancel = other.ThrowOnCancel;
            ThrowOnNoChanges = other.ThrowOnNoChanges;            
            Title = other.Title;
        }
    }
}
