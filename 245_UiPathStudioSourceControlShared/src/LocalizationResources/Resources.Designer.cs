namespace UiPath.Studio.SourceControl.Shared.LocalizationResources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Studio.SourceControl.Shared.LocalizationResources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The server's certificate for {0} (expires {1}) is not trusted. Accept it?.
        /// </summary>
        public static string AcceptCertificateQuestion {
            get {
                return ResourceManager.GetString("AcceptCertificateQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The host key of {0} is not known. Accept it?.
        /// </summary>
        public static string AcceptSshCertificateQuestion {
            get {
                return ResourceManager.GetString("AcceptSshCertificateQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add the current project to {0}.
        /// </summary>
        public static string AddCurrentProjectButtonDescription {
            get {
                return ResourceManager.GetString("AddCurrentProjectButtonDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add to {0}.
        /// </summary>
        public static string AddCurrentProjectButtonTitle {
            get {
                return ResourceManager.GetString("AddCurrentProjectButtonTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Break Lock.
        /// </summary>
        public static string BreakLock {
            get {
                return ResourceManager.GetString("BreakLock", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unversioned.
        /// </summary>
        public static string ChangeUnversioned {
            get {
                return ResourceManager.GetString("ChangeUnversioned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check In.
        /// </summary>
        public static string CheckIn {
            get {
                return ResourceManager.GetString("CheckIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check In.
        /// </summary>
        public static string CheckInLauncher {
            get {
                return ResourceManager.GetString("CheckInLauncher", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check in succeeded..
        /// </summary>
        public static string CheckInSuccessMessage {
            get {
                return ResourceManager.GetString("CheckInSuccessMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is not checked out for editing. Check it out now?.
        /// </summary>
        public static string CheckOutForEditQuestion {
            get {
                return ResourceManager.GetString("CheckOutForEditQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checking in....
        /// </summary>
        public static string CheckingInBusyMessage {
            get {
                return ResourceManager.GetString("CheckingInBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The checkout directory is not empty..
        /// </summary>
        public static string CheckoutDirectoryNotEmptyError {
            get {
                return ResourceManager.GetString("CheckoutDirectoryNotEmptyError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The current project will be closed..
        /// </summary>
        public static string CloseCurrentProjectWarning {
            get {
                return ResourceManager.GetString("CloseCurrentProjectWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Commit Changes.
        /// </summary>
        public static string CommitChangesTitle {
            get {
                return ResourceManager.GetString("CommitChangesTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show History.
        /// </summary>
        public static string CommitHistory {
            get {
                return ResourceManager.GetString("CommitHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show History for {0}.
        /// </summary>
        public static string CommitHistoryForPath {
            get {
                return ResourceManager.GetString("CommitHistoryForPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare Selected.
        /// </summary>
        public static string CompareSeleced {
            get {
                return ResourceManager.GetString("CompareSeleced", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare With Latest.
        /// </summary>
        public static string CompareWithLatest {
            get {
                return ResourceManager.GetString("CompareWithLatest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare With Local.
        /// </summary>
        public static string CompareWithLocal {
            get {
                return ResourceManager.GetString("CompareWithLocal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare With Previous.
        /// </summary>
        public static string CompareWithPrevious {
            get {
                return ResourceManager.GetString("CompareWithPrevious", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Credentials.
        /// </summary>
        public static string CredentialsDialogTitle {
            get {
                return ResourceManager.GetString("CredentialsDialogTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Latest.
        /// </summary>
        public static string DiffLatest {
            get {
                return ResourceManager.GetString("DiffLatest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Newer.
        /// </summary>
        public static string DiffNewer {
            get {
                return ResourceManager.GetString("DiffNewer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Older.
        /// </summary>
        public static string DiffOlder {
            get {
                return ResourceManager.GetString("DiffOlder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string DiffPrevious {
            get {
                return ResourceManager.GetString("DiffPrevious", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected.
        /// </summary>
        public static string DiffSelected {
            get {
                return ResourceManager.GetString("DiffSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Don't show this again.
        /// </summary>
        public static string DontShowAgainLabel {
            get {
                return ResourceManager.GetString("DontShowAgainLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string EditCaption {
            get {
                return ResourceManager.GetString("EditCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The checkout directory is required..
        /// </summary>
        public static string EmptyCheckoutDirWarning {
            get {
                return ResourceManager.GetString("EmptyCheckoutDirWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The repository address is required..
        /// </summary>
        public static string EmptyRepositoryWarning {
            get {
                return ResourceManager.GetString("EmptyRepositoryWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to user.
        /// </summary>
        public static string ExampleUser {
            get {
                return ResourceManager.GetString("ExampleUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} is not checked out for editing..
        /// </summary>
        public static string FileNotCheckedOutForEdit {
            get {
                return ResourceManager.GetString("FileNotCheckedOutForEdit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder {0} already exists. Overwrite it?.
        /// </summary>
        public static string FolderAlreadyExists {
            get {
                return ResourceManager.GetString("FolderAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get Latest Version.
        /// </summary>
        public static string GetLatestVersion {
            get {
                return ResourceManager.GetString("GetLatestVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Getting changes....
        /// </summary>
        public static string GettingChangesBusyMessage {
            get {
                return ResourceManager.GetString("GettingChangesBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Author: {0}.
        /// </summary>
        public static string HistoryDetailsAuthor {
            get {
                return ResourceManager.GetString("HistoryDetailsAuthor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date: {0}.
        /// </summary>
        public static string HistoryDetailsDate {
            get {
                return ResourceManager.GetString("HistoryDetailsDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Several entries selected..
        /// </summary>
        public static string HistoryDetailsMultipleEntries {
            get {
                return ResourceManager.GetString("HistoryDetailsMultipleEntries", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revision: {0}.
        /// </summary>
        public static string HistoryDetailsRevision {
            get {
                return ResourceManager.GetString("HistoryDetailsRevision", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Revisions {0} to {1}.
        /// </summary>
        public static string HistoryDetailsRevisionRange {
            get {
                return ResourceManager.GetString("HistoryDetailsRevisionRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No entry selected..
        /// </summary>
        public static string HistoryNoEntrySelected {
            get {
                return ResourceManager.GetString("HistoryNoEntrySelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The repository address is not valid..
        /// </summary>
        public static string InvalidUriError {
            get {
                return ResourceManager.GetString("InvalidUriError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No changes are selected..
        /// </summary>
        public static string NoChangesSelected {
            get {
                return ResourceManager.GetString("NoChangesSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A commit message is required..
        /// </summary>
        public static string NoCommitMessageWarning {
            get {
                return ResourceManager.GetString("NoCommitMessageWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open the copied project?.
        /// </summary>
        public static string OpenProjectAfterCopyQuestion {
            get {
                return ResourceManager.GetString("OpenProjectAfterCopyQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open a project from {0}.
        /// </summary>
        public static string OpenProjectButtonDescription {
            get {
                return ResourceManager.GetString("OpenProjectButtonDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        public static string OpenProjectButtonLabel {
            get {
                return ResourceManager.GetString("OpenProjectButtonLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open from {0}.
        /// </summary>
        public static string OpenProjectButtonTitle {
            get {
                return ResourceManager.GetString("OpenProjectButtonTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Overwrite.
        /// </summary>
        public static string Overwrite {
            get {
                return ResourceManager.GetString("Overwrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The path {0} cannot be accessed..
        /// </summary>
        public static string PathNotAccessible {
            get {
                return ResourceManager.GetString("PathNotAccessible", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The directory {0} is not under {1}..
        /// </summary>
        public static string PathNotVersioned {
            get {
                return ResourceManager.GetString("PathNotVersioned", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project has no changes..
        /// </summary>
        public static string ProjectHasNoChanges {
            get {
                return ResourceManager.GetString("ProjectHasNoChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No project was found in {0}..
        /// </summary>
        public static string ProjectNotFoundInCheckOutDirWarning {
            get {
                return ResourceManager.GetString("ProjectNotFoundInCheckOutDirWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The project is out of date..
        /// </summary>
        public static string ProjectOutOfDate {
            get {
                return ResourceManager.GetString("ProjectOutOfDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0}: some published files have changes that are not checked in..
        /// </summary>
        public static string PublishCheckInError {
            get {
                return ResourceManager.GetString("PublishCheckInError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Files with changes:.
        /// </summary>
        public static string PublishCheckInErrorDetails {
            get {
                return ResourceManager.GetString("PublishCheckInErrorDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Read-Only.
        /// </summary>
        public static string ReadOnlyCaption {
            get {
                return ResourceManager.GetString("ReadOnlyCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Repository address.
        /// </summary>
        public static string RepositoryUrlLabel {
            get {
                return ResourceManager.GetString("RepositoryUrlLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the checkout directory.
        /// </summary>
        public static string SelectCheckoutDirectory {
            get {
                return ResourceManager.GetString("SelectCheckoutDirectory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Changes.
        /// </summary>
        public static string ShowChangesLauncherLabel {
            get {
                return ResourceManager.GetString("ShowChangesLauncherLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show History.
        /// </summary>
        public static string ShowHistoryLauncherLabel {
            get {
                return ResourceManager.GetString("ShowHistoryLauncherLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} changes.
        /// </summary>
        public static string StatusBarChangesNumberButton_Tooltip {
            get {
                return ResourceManager.GetString("StatusBarChangesNumberButton_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No changes.
        /// </summary>
        public static string StatusBarChangesNumber_NoChange_Tooltip {
            get {
                return ResourceManager.GetString("StatusBarChangesNumber_NoChange_Tooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The directory.
        /// </summary>
        public static string TheDirectory {
            get {
                return ResourceManager.GetString("TheDirectory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file.
        /// </summary>
        public static string TheFile {
            get {
                return ResourceManager.GetString("TheFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undoing changes....
        /// </summary>
        public static string UndoBusyMessage {
            get {
                return ResourceManager.GetString("UndoBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo Changes.
        /// </summary>
        public static string UndoChangesTitle {
            get {
                return ResourceManager.GetString("UndoChangesTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        public static string UndoLauncher {
            get {
                return ResourceManager.GetString("UndoLauncher", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo succeeded..
        /// </summary>
        public static string UndoSuccessMessage {
            get {
                return ResourceManager.GetString("UndoSuccessMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} Get the latest version?.
        /// </summary>
        public static string UpdateProjectQuestion {
            get {
                return ResourceManager.GetString("UpdateProjectQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check Out from {0}.
        /// </summary>
        public static string UriCheckOutDialogTitle2 {
            get {
                return ResourceManager.GetString("UriCheckOutDialogTitle2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The private key file is required..
        /// </summary>
        public static string PrivateKeyRequired {
            get {
                return ResourceManager.GetString("PrivateKeyRequired", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The user name is required..
        /// </summary>
        public static string UserNameRequired {
            get {
                return ResourceManager.GetString("UserNameRequired", resourceCulture);
            }
        }
            /// <summary>
        ///   Looks up a localized string similar to Disconnect
        /// </summary>
        public static string Disconnect {
            get {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect the current project from {0}.
        /// </summary>
        public static string DisconnectProjectButtonDescription {
            get {
                return ResourceManager.GetString("DisconnectProjectButtonDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnect from {0}.
        /// </summary>
        public static string DisconnectProjectButtonTitle {
            get {
                return ResourceManager.GetString("DisconnectProjectButtonTitle", resourceCulture);
            }
        }
            /// <summary>
        ///   Looks up a localized string similar to Checking out {0}...
        /// </summary>
        public static string CheckingOut {
            get {
                return ResourceManager.GetString("CheckingOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Solve conflicts: {0} ({1} of {2})
        /// </summary>
        public static string SolveConflictsTitle {
            get {
                return ResourceManager.GetString("SolveConflictsTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Retrieving the latest changes in {0}...
        /// </summary>
        public static string RetrievingBusyMessage {
            get {
                return ResourceManager.GetString("RetrievingBusyMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The latest changes were retrieved in {0}.
        /// </summary>
        public static string GetLatestChangesSuccess {
            get {
                return ResourceManager.GetString("GetLatestChangesSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Authentication failed
        /// </summary>
        public static string AuthenticationFailed {
            get {
                return ResourceManager.GetString("AuthenticationFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Access denied: you have no {0} rights on the repository.
        /// </summary>
        public static string AccessDeniedErrorFormat {
            get {
                return ResourceManager.GetString("AccessDeniedErrorFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to write
        /// </summary>
        public static string AccessDeniedWrite {
            get {
                return ResourceManager.GetString("AccessDeniedWrite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to read
        /// </summary>
        public static string AccessDeniedRead {
            get {
                return ResourceManager.GetString("AccessDeniedRead", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use credentials
        /// </summary>
        public static string UseCredentials {
            get {
                return ResourceManager.GetString("UseCredentials", resourceCulture);
            }
        }

    }
}
