namespace UiPath.Studio.Plugin.TestManagement.LocalizationResources {
    /// <summary>The test manager plug-in's texts (strings.resx).</summary>
    public class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.TestManagement.LocalizationResources.strings", typeof(strings).Assembly);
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

        public static string CreateTestIssue_Label => ResourceManager.GetString("CreateTestIssue_Label", resourceCulture);

        public static string Error_FileNotFound => ResourceManager.GetString("Error_FileNotFound", resourceCulture);

        public static string Error_NoProjectOpened => ResourceManager.GetString("Error_NoProjectOpened", resourceCulture);

        public static string Error_TestCaseAlreadySetForTestManagerIssue => ResourceManager.GetString("Error_TestCaseAlreadySetForTestManagerIssue", resourceCulture);

        public static string Error_TestCaseNotSetForTestManagerIssue => ResourceManager.GetString("Error_TestCaseNotSetForTestManagerIssue", resourceCulture);

        public static string LinkTestIssue_Label => ResourceManager.GetString("LinkTestIssue_Label", resourceCulture);

        public static string OpenTestIssue_Label => ResourceManager.GetString("OpenTestIssue_Label", resourceCulture);

        public static string ProjectSettings_TestManagerTabName => ResourceManager.GetString("ProjectSettings_TestManagerTabName", resourceCulture);

        public static string SAPCommandLine_ExitCodes_COMNotFound => ResourceManager.GetString("SAPCommandLine_ExitCodes_COMNotFound", resourceCulture);

        public static string SAPCommandLine_ExitCodes_ConfigFileUnavailable => ResourceManager.GetString("SAPCommandLine_ExitCodes_ConfigFileUnavailable", resourceCulture);

        public static string SAPCommandLine_ExitCodes_InvalidArguments => ResourceManager.GetString("SAPCommandLine_ExitCodes_InvalidArguments", resourceCulture);

        public static string SAPCommandLine_ExitCodes_RegasmNotFound => ResourceManager.GetString("SAPCommandLine_ExitCodes_RegasmNotFound", resourceCulture);

        public static string SAPCommandLine_ExitCodes_RegistrationFailed => ResourceManager.GetString("SAPCommandLine_ExitCodes_RegistrationFailed", resourceCulture);

        public static string SAPCommandLine_ExitCodes_Succes => ResourceManager.GetString("SAPCommandLine_ExitCodes_Succes", resourceCulture);

        public static string SAPCommandLine_ExitCodes_UnknownError => ResourceManager.GetString("SAPCommandLine_ExitCodes_UnknownError", resourceCulture);

        public static string SAPCommandLine_ExitCodes_UnregistrationFailed => ResourceManager.GetString("SAPCommandLine_ExitCodes_UnregistrationFailed", resourceCulture);

        public static string SAPCommandLine_Missing_Error => ResourceManager.GetString("SAPCommandLine_Missing_Error", resourceCulture);

        public static string SolmanRegistration_Success => ResourceManager.GetString("SolmanRegistration_Success", resourceCulture);

        public static string Solman_CannotOpenTestCase => ResourceManager.GetString("Solman_CannotOpenTestCase", resourceCulture);

        public static string Solman_CantSaveErrorMessage => ResourceManager.GetString("Solman_CantSaveErrorMessage", resourceCulture);

        public static string Solman_CantSaveWarningMessage => ResourceManager.GetString("Solman_CantSaveWarningMessage", resourceCulture);

        public static string Solman_CreateTestCaseFailed => ResourceManager.GetString("Solman_CreateTestCaseFailed", resourceCulture);

        public static string Solman_OnlyTestAutomationProjects => ResourceManager.GetString("Solman_OnlyTestAutomationProjects", resourceCulture);

        public static string Solman_OpenProjectFailed => ResourceManager.GetString("Solman_OpenProjectFailed", resourceCulture);

        public static string Solman_OpenTestCaseReadOnly => ResourceManager.GetString("Solman_OpenTestCaseReadOnly", resourceCulture);

        public static string Solman_Registration_Description => ResourceManager.GetString("Solman_Registration_Description", resourceCulture);

        public static string Solman_Registration_Title => ResourceManager.GetString("Solman_Registration_Title", resourceCulture);

        public static string Solman_SAP_Error_Title => ResourceManager.GetString("Solman_SAP_Error_Title", resourceCulture);

        public static string Solman_TestCaseNotInProject => ResourceManager.GetString("Solman_TestCaseNotInProject", resourceCulture);

        public static string Solman_TestManagerUrlIsMandatory => ResourceManager.GetString("Solman_TestManagerUrlIsMandatory", resourceCulture);

        public static string SwitchToSolman_Label => ResourceManager.GetString("SwitchToSolman_Label", resourceCulture);

        public static string TestManagerManagementGroup_Label => ResourceManager.GetString("TestManagerManagementGroup_Label", resourceCulture);

        public static string TestManagerMenu_Label => ResourceManager.GetString("TestManagerMenu_Label", resourceCulture);

        public static string TestManagerMenu_Tooltip => ResourceManager.GetString("TestManagerMenu_Tooltip", resourceCulture);

        public static string TestManagerSettingsLabel => ResourceManager.GetString("TestManagerSettingsLabel", resourceCulture);

        public static string TestManagerSettingsTooltip => ResourceManager.GetString("TestManagerSettingsTooltip", resourceCulture);

        public static string UnlinkTestIssue_Label => ResourceManager.GetString("UnlinkTestIssue_Label", resourceCulture);

        public static string SAPConfiguration_Title => ResourceManager.GetString("SAPConfiguration_Title", resourceCulture);

        public static string SAPConfiguration_ConnectionIP => ResourceManager.GetString("SAPConfiguration_ConnectionIP", resourceCulture);

        public static string WaitForSolman_Message => ResourceManager.GetString("WaitForSolman_Message", resourceCulture);

        public static string OpenOrCreateProject_Title => ResourceManager.GetString("OpenOrCreateProject_Title", resourceCulture);

        public static string OpenOrCreateProject_Message => ResourceManager.GetString("OpenOrCreateProject_Message", resourceCulture);

        public static string OpenOrCreateProject_Open => ResourceManager.GetString("OpenOrCreateProject_Open", resourceCulture);

        public static string Dialog_Ok => ResourceManager.GetString("Dialog_Ok", resourceCulture);

        public static string Dialog_Cancel => ResourceManager.GetString("Dialog_Cancel", resourceCulture);

        public static string CreateTestCase_Title => ResourceManager.GetString("CreateTestCase_Title", resourceCulture);

        public static string LinkTestCase_Title => ResourceManager.GetString("LinkTestCase_Title", resourceCulture);

        public static string TestManager_Project => ResourceManager.GetString("TestManager_Project", resourceCulture);

        public static string TestManager_TestCase => ResourceManager.GetString("TestManager_TestCase", resourceCulture);

        public static string Authentication_Title => ResourceManager.GetString("Authentication_Title", resourceCulture);

        public static string Error_TestManagerRequestFailed => ResourceManager.GetString("Error_TestManagerRequestFailed", resourceCulture);
    }
}
