using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Plugin.Git.LocalizationResources
{
    /// <summary>
    /// The plug-in's texts (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("UiPath.Studio.Plugin.Git.LocalizationResources.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AbortMerge => ResourceManager.GetString(nameof(AbortMerge), Culture);
        public static string AbortRebase => ResourceManager.GetString(nameof(AbortRebase), Culture);
        public static string AddSelectedNotAParent => ResourceManager.GetString(nameof(AddSelectedNotAParent), Culture);
        public static string AddToLocalRepository => ResourceManager.GetString(nameof(AddToLocalRepository), Culture);
        public static string AnotherOperationInProgress => ResourceManager.GetString(nameof(AnotherOperationInProgress), Culture);
        public static string BranchOutOfDate => ResourceManager.GetString(nameof(BranchOutOfDate), Culture);
        public static string BranchSameNameError => ResourceManager.GetString(nameof(BranchSameNameError), Culture);
        public static string ChangeSignature => ResourceManager.GetString(nameof(ChangeSignature), Culture);
        public static string ChangeSignatureDescription => ResourceManager.GetString(nameof(ChangeSignatureDescription), Culture);
        public static string ChangeSshKey => ResourceManager.GetString(nameof(ChangeSshKey), Culture);
        public static string CheckoutBranch => ResourceManager.GetString(nameof(CheckoutBranch), Culture);
        public static string CheckoutBranchBusyStatus => ResourceManager.GetString(nameof(CheckoutBranchBusyStatus), Culture);
        public static string Clone => ResourceManager.GetString(nameof(Clone), Culture);
        public static string CloneButtonTitle => ResourceManager.GetString(nameof(CloneButtonTitle), Culture);
        public static string CloneDescription => ResourceManager.GetString(nameof(CloneDescription), Culture);
        public static string CloneUsingHttps => ResourceManager.GetString(nameof(CloneUsingHttps), Culture);
        public static string CloneUsingSsh => ResourceManager.GetString(nameof(CloneUsingSsh), Culture);
        public static string Commit => ResourceManager.GetString(nameof(Commit), Culture);
        public static string CommitBusyMessage => ResourceManager.GetString(nameof(CommitBusyMessage), Culture);
        public static string CommitChangesBefore => ResourceManager.GetString(nameof(CommitChangesBefore), Culture);
        public static string CommitDialogTitle => ResourceManager.GetString(nameof(CommitDialogTitle), Culture);
        public static string CommitMergeNoChanges => ResourceManager.GetString(nameof(CommitMergeNoChanges), Culture);
        public static string ConflictDeleteLocal => ResourceManager.GetString(nameof(ConflictDeleteLocal), Culture);
        public static string ConflictDeleteRemote => ResourceManager.GetString(nameof(ConflictDeleteRemote), Culture);
        public static string ConflictDeletedLocally => ResourceManager.GetString(nameof(ConflictDeletedLocally), Culture);
        public static string ConflictDeletedOnRemote => ResourceManager.GetString(nameof(ConflictDeletedOnRemote), Culture);
        public static string ConflictKeepLocal => ResourceManager.GetString(nameof(ConflictKeepLocal), Culture);
        public static string ConflictKeepRemote => ResourceManager.GetString(nameof(ConflictKeepRemote), Culture);
        public static string CopyProjectDescription => ResourceManager.GetString(nameof(CopyProjectDescription), Culture);
        public static string CopyProjectInstructions => ResourceManager.GetString(nameof(CopyProjectInstructions), Culture);
        public static string CopyProjectNotARepo => ResourceManager.GetString(nameof(CopyProjectNotARepo), Culture);
        public static string CopyProjectTitle => ResourceManager.GetString(nameof(CopyProjectTitle), Culture);
        public static string CurrentBranch => ResourceManager.GetString(nameof(CurrentBranch), Culture);
        public static string DefaultRemoteTag => ResourceManager.GetString(nameof(DefaultRemoteTag), Culture);
        public static string DisconnectFromGitWarning => ResourceManager.GetString(nameof(DisconnectFromGitWarning), Culture);
        public static string EmptyBranchName => ResourceManager.GetString(nameof(EmptyBranchName), Culture);
        public static string EmptyRepositoryWarning => ResourceManager.GetString(nameof(EmptyRepositoryWarning), Culture);
        public static string FailedToAbort => ResourceManager.GetString(nameof(FailedToAbort), Culture);
        public static string FailedToClone => ResourceManager.GetString(nameof(FailedToClone), Culture);
        public static string ForcePush => ResourceManager.GetString(nameof(ForcePush), Culture);
        public static string GIT => ResourceManager.GetString(nameof(GIT), Culture);
        public static string GitAuthenticationFailed => ResourceManager.GetString(nameof(GitAuthenticationFailed), Culture);
        public static string GitAuthenticationFailed_DocLinkCaption => ResourceManager.GetString(nameof(GitAuthenticationFailed_DocLinkCaption), Culture);
        public static string GitBranchesItemViewModel_GetBranches_NoBranchName => ResourceManager.GetString(nameof(GitBranchesItemViewModel_GetBranches_NoBranchName), Culture);
        public static string GitUnpushedCommitsiewModel_GetCommit_CommitsAheadOrBehind => ResourceManager.GetString(nameof(GitUnpushedCommitsiewModel_GetCommit_CommitsAheadOrBehind), Culture);
        public static string GitUnpushedCommitsiewModel_GetCommits_NoUnpushedCommits => ResourceManager.GetString(nameof(GitUnpushedCommitsiewModel_GetCommits_NoUnpushedCommits), Culture);
        public static string GitUnpushedCommitsiewModel_GetCommits_NumberOfUnpushedCommits => ResourceManager.GetString(nameof(GitUnpushedCommitsiewModel_GetCommits_NumberOfUnpushedCommits), Culture);
        public static string InitRepositoryButtonTitle => ResourceManager.GetString(nameof(InitRepositoryButtonTitle), Culture);
        public static string InitRepositoryDescription => ResourceManager.GetString(nameof(InitRepositoryDescription), Culture);
        public static string InvalidBranchName => ResourceManager.GetString(nameof(InvalidBranchName), Culture);
        public static string InvalidRemoteName => ResourceManager.GetString(nameof(InvalidRemoteName), Culture);
        public static string ManageBranches => ResourceManager.GetString(nameof(ManageBranches), Culture);
        public static string ManageBranchesRequiresCommitWarning => ResourceManager.GetString(nameof(ManageBranchesRequiresCommitWarning), Culture);
        public static string ManageRemotes => ResourceManager.GetString(nameof(ManageRemotes), Culture);
        public static string NoActiveBranch => ResourceManager.GetString(nameof(NoActiveBranch), Culture);
        public static string OverwriteConflict => ResourceManager.GetString(nameof(OverwriteConflict), Culture);
        public static string PullRebase => ResourceManager.GetString(nameof(PullRebase), Culture);
        public static string Push => ResourceManager.GetString(nameof(Push), Culture);
        public static string PushBusyMessage => ResourceManager.GetString(nameof(PushBusyMessage), Culture);
        public static string PushCommandLabel => ResourceManager.GetString(nameof(PushCommandLabel), Culture);
        public static string PushErrorBranchProtected => ResourceManager.GetString(nameof(PushErrorBranchProtected), Culture);
        public static string PushFailed => ResourceManager.GetString(nameof(PushFailed), Culture);
        public static string PushLocalNonBareError => ResourceManager.GetString(nameof(PushLocalNonBareError), Culture);
        public static string PushNoCommits => ResourceManager.GetString(nameof(PushNoCommits), Culture);
        public static string PushSuccessful => ResourceManager.GetString(nameof(PushSuccessful), Culture);
        public static string RebaseBranch => ResourceManager.GetString(nameof(RebaseBranch), Culture);
        public static string RemoteBranchDoesNotExist => ResourceManager.GetString(nameof(RemoteBranchDoesNotExist), Culture);
        public static string RemoveEmptyNameError => ResourceManager.GetString(nameof(RemoveEmptyNameError), Culture);
        public static string RemoveEmptyUrlError => ResourceManager.GetString(nameof(RemoveEmptyUrlError), Culture);
        public static string RemoveSameNameError => ResourceManager.GetString(nameof(RemoveSameNameError), Culture);
        public static string Save => ResourceManager.GetString(nameof(Save), Culture);
        public static string SaveChangesBefore => ResourceManager.GetString(nameof(SaveChangesBefore), Culture);
        public static string SaveTooltip => ResourceManager.GetString(nameof(SaveTooltip), Culture);
        public static string SignatureNotAvailable => ResourceManager.GetString(nameof(SignatureNotAvailable), Culture);
        public static string SwitchBranchFileInUseError => ResourceManager.GetString(nameof(SwitchBranchFileInUseError), Culture);
        public static string UseHttps => ResourceManager.GetString(nameof(UseHttps), Culture);
        public static string UseKeyFile => ResourceManager.GetString(nameof(UseKeyFile), Culture);
        public static string UseSsh => ResourceManager.GetString(nameof(UseSsh), Culture);
    }
}
