/*
 * Check-in options built from the commit message, title and copy contracts, plus three boolean
 * flags that can only be read through this interface.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ICheckInCommandArgs :
        ICommitMessage,
        ICommitTitle,
        ICopyFrom<ICheckInCommandArgs>
    {
        bool SurpressFeedbackOnNoChanges { get; }

        bool ThrowOnCancel { get; }

        bool ThrowOnNoChanges { get; }
    }
}
