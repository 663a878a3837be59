namespace UiPath.IdentityServer.Resources.Server {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.IdentityServer.Resources.Server.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Auth_CannotReusePasswordHistory {
            get {
                return ResourceManager.GetString("Auth_CannotReusePasswordHistory", resourceCulture);
            }
        }
        
        public static string Auth_ChangePasswordFailed {
            get {
                return ResourceManager.GetString("Auth_ChangePasswordFailed", resourceCulture);
            }
        }
        
        public static string Auth_ChangePasswordNotAllowed {
            get {
                return ResourceManager.GetString("Auth_ChangePasswordNotAllowed", resourceCulture);
            }
        }
        
        public static string Auth_ChangePasswordSamePassword {
            get {
                return ResourceManager.GetString("Auth_ChangePasswordSamePassword", resourceCulture);
            }
        }
        
        public static string Auth_FirstLoginChangePassword {
            get {
                return ResourceManager.GetString("Auth_FirstLoginChangePassword", resourceCulture);
            }
        }
        
        public static string Auth_IncorrectPassword {
            get {
                return ResourceManager.GetString("Auth_IncorrectPassword", resourceCulture);
            }
        }
        
        public static string Auth_PasswordDigitValidation {
            get {
                return ResourceManager.GetString("Auth_PasswordDigitValidation", resourceCulture);
            }
        }
        
        public static string Auth_PasswordHasExpired {
            get {
                return ResourceManager.GetString("Auth_PasswordHasExpired", resourceCulture);
            }
        }
        
        public static string Auth_PasswordHasLowercaseValidation {
            get {
                return ResourceManager.GetString("Auth_PasswordHasLowercaseValidation", resourceCulture);
            }
        }
        
        public static string Auth_PasswordHasUppercaseValidation {
            get {
                return ResourceManager.GetString("Auth_PasswordHasUppercaseValidation", resourceCulture);
            }
        }
        
        public static string Auth_PasswordLengthValidation {
            get {
                return ResourceManager.GetString("Auth_PasswordLengthValidation", resourceCulture);
            }
        }
        
        public static string Auth_PasswordSpecialCharacterValidation {
            get {
                return ResourceManager.GetString("Auth_PasswordSpecialCharacterValidation", resourceCulture);
            }
        }
        
        public static string Auth_PasswordStrengthInvalid {
            get {
                return ResourceManager.GetString("Auth_PasswordStrengthInvalid", resourceCulture);
            }
        }
        
        public static string BasicAuthenticationRestricted {
            get {
                return ResourceManager.GetString("BasicAuthenticationRestricted", resourceCulture);
            }
        }
        
        public static string CannotFindPartition {
            get {
                return ResourceManager.GetString("CannotFindPartition", resourceCulture);
            }
        }
        
        public static string ClientMustRequireSecret {
            get {
                return ResourceManager.GetString("ClientMustRequireSecret", resourceCulture);
            }
        }
        
        public static string ConcurrencyFailure {
            get {
                return ResourceManager.GetString("ConcurrencyFailure", resourceCulture);
            }
        }
        
        public static string ConfirmationEmailActionRequest {
            get {
                return ResourceManager.GetString("ConfirmationEmailActionRequest", resourceCulture);
            }
        }
        
        public static string ConfirmationEmailReason {
            get {
                return ResourceManager.GetString("ConfirmationEmailReason", resourceCulture);
            }
        }
        
        public static string ConfirmationEmailTitle {
            get {
                return ResourceManager.GetString("ConfirmationEmailTitle", resourceCulture);
            }
        }
        
        public static string ConfirmEmail {
            get {
                return ResourceManager.GetString("ConfirmEmail", resourceCulture);
            }
        }
        
        public static string ConfirmEmailSubject {
            get {
                return ResourceManager.GetString("ConfirmEmailSubject", resourceCulture);
            }
        }
        
        public static string ContactUs {
            get {
                return ResourceManager.GetString("ContactUs", resourceCulture);
            }
        }
        
        public static string DefaultError {
            get {
                return ResourceManager.GetString("DefaultError", resourceCulture);
            }
        }
        
        public static string DuplicateEmail {
            get {
                return ResourceManager.GetString("DuplicateEmail", resourceCulture);
            }
        }
        
        public static string DuplicateRoleName {
            get {
                return ResourceManager.GetString("DuplicateRoleName", resourceCulture);
            }
        }
        
        public static string DuplicateUserName {
            get {
                return ResourceManager.GetString("DuplicateUserName", resourceCulture);
            }
        }
        
        public static string EmailAddressCannotBeChanged {
            get {
                return ResourceManager.GetString("EmailAddressCannotBeChanged", resourceCulture);
            }
        }
        
        public static string EmailClosing {
            get {
                return ResourceManager.GetString("EmailClosing", resourceCulture);
            }
        }
        
        public static string EmailGreeting {
            get {
                return ResourceManager.GetString("EmailGreeting", resourceCulture);
            }
        }
        
        public static string EmailTeamSignature {
            get {
                return ResourceManager.GetString("EmailTeamSignature", resourceCulture);
            }
        }
        
        public static string EmailThanks {
            get {
                return ResourceManager.GetString("EmailThanks", resourceCulture);
            }
        }
        
        public static string EncryptionKeyNotFound {
            get {
                return ResourceManager.GetString("EncryptionKeyNotFound", resourceCulture);
            }
        }
        
        public static string ExternalIdentityProviderMultipleExclusive {
            get {
                return ResourceManager.GetString("ExternalIdentityProviderMultipleExclusive", resourceCulture);
            }
        }
        
        public static string FailedLoginException_LockedOut {
            get {
                return ResourceManager.GetString("FailedLoginException_LockedOut", resourceCulture);
            }
        }
        
        public static string FailedToSendEmail {
            get {
                return ResourceManager.GetString("FailedToSendEmail", resourceCulture);
            }
        }
        
        public static string GenerateAndStoreEncryptionKeyError {
            get {
                return ResourceManager.GetString("GenerateAndStoreEncryptionKeyError", resourceCulture);
            }
        }
        
        public static string GroupBuiltInIdCannotBeUsed {
            get {
                return ResourceManager.GetString("GroupBuiltInIdCannotBeUsed", resourceCulture);
            }
        }
        
        public static string GroupCannotAddAndRemoveSameMember {
            get {
                return ResourceManager.GetString("GroupCannotAddAndRemoveSameMember", resourceCulture);
            }
        }
        
        public static string GroupCreateError {
            get {
                return ResourceManager.GetString("GroupCreateError", resourceCulture);
            }
        }
        
        public static string GroupDeleteError {
            get {
                return ResourceManager.GetString("GroupDeleteError", resourceCulture);
            }
        }
        
        public static string GroupEveryoneCannotBeModified {
            get {
                return ResourceManager.GetString("GroupEveryoneCannotBeModified", resourceCulture);
            }
        }
        
        public static string GroupHasDuplicateMembers {
            get {
                return ResourceManager.GetString("GroupHasDuplicateMembers", resourceCulture);
            }
        }
        
        public static string GroupHasInvalidMembers {
            get {
                return ResourceManager.GetString("GroupHasInvalidMembers", resourceCulture);
            }
        }
        
        public static string GroupIdIsDuplicate {
            get {
                return ResourceManager.GetString("GroupIdIsDuplicate", resourceCulture);
            }
        }
        
        public static string GroupInvalidId {
            get {
                return ResourceManager.GetString("GroupInvalidId", resourceCulture);
            }
        }
        
        public static string GroupInvalidName {
            get {
                return ResourceManager.GetString("GroupInvalidName", resourceCulture);
            }
        }
        
        public static string GroupInvalidPartition {
            get {
                return ResourceManager.GetString("GroupInvalidPartition", resourceCulture);
            }
        }
        
        public static string GroupInvalidProperties {
            get {
                return ResourceManager.GetString("GroupInvalidProperties", resourceCulture);
            }
        }
        
        public static string GroupMembershipCreateError {
            get {
                return ResourceManager.GetString("GroupMembershipCreateError", resourceCulture);
            }
        }
        
        public static string GroupMembershipDeleteError {
            get {
                return ResourceManager.GetString("GroupMembershipDeleteError", resourceCulture);
            }
        }
        
        public static string GroupName_Administrators {
            get {
                return ResourceManager.GetString("GroupName_Administrators", resourceCulture);
            }
        }
        
        public static string GroupName_AutomationDevelopers {
            get {
                return ResourceManager.GetString("GroupName_AutomationDevelopers", resourceCulture);
            }
        }
        
        public static string GroupName_AutomationUsers {
            get {
                return ResourceManager.GetString("GroupName_AutomationUsers", resourceCulture);
            }
        }
        
        public static string GroupName_Everyone {
            get {
                return ResourceManager.GetString("GroupName_Everyone", resourceCulture);
            }
        }
        
        public static string GroupNameIsDuplicate {
            get {
                return ResourceManager.GetString("GroupNameIsDuplicate", resourceCulture);
            }
        }
        
        public static string GroupNameTooLong {
            get {
                return ResourceManager.GetString("GroupNameTooLong", resourceCulture);
            }
        }
        
        public static string GroupNotFound {
            get {
                return ResourceManager.GetString("GroupNotFound", resourceCulture);
            }
        }
        
        public static string GroupsNotFoundInPartition {
            get {
                return ResourceManager.GetString("GroupsNotFoundInPartition", resourceCulture);
            }
        }
        
        public static string GroupUpdateError {
            get {
                return ResourceManager.GetString("GroupUpdateError", resourceCulture);
            }
        }
        
        public static string InactiveUser {
            get {
                return ResourceManager.GetString("InactiveUser", resourceCulture);
            }
        }
        
        public static string InvalidClient {
            get {
                return ResourceManager.GetString("InvalidClient", resourceCulture);
            }
        }
        
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        public static string InvalidEmail {
            get {
                return ResourceManager.GetString("InvalidEmail", resourceCulture);
            }
        }
        
        public static string InvalidEncryptionKey {
            get {
                return ResourceManager.GetString("InvalidEncryptionKey", resourceCulture);
            }
        }
        
        public static string InvalidLoginProvider {
            get {
                return ResourceManager.GetString("InvalidLoginProvider", resourceCulture);
            }
        }
        
        public static string InvalidPartition {
            get {
                return ResourceManager.GetString("InvalidPartition", resourceCulture);
            }
        }
        
        public static string InvalidRoleName {
            get {
                return ResourceManager.GetString("InvalidRoleName", resourceCulture);
            }
        }
        
        public static string InvalidSettingWithExpectedType {
            get {
                return ResourceManager.GetString("InvalidSettingWithExpectedType", resourceCulture);
            }
        }
        
        public static string InvalidTenant {
            get {
                return ResourceManager.GetString("InvalidTenant", resourceCulture);
            }
        }
        
        public static string InvalidToken {
            get {
                return ResourceManager.GetString("InvalidToken", resourceCulture);
            }
        }
        
        public static string InvalidUser {
            get {
                return ResourceManager.GetString("InvalidUser", resourceCulture);
            }
        }
        
        public static string InvalidUserName {
            get {
                return ResourceManager.GetString("InvalidUserName", resourceCulture);
            }
        }
        
        public static string KeyRetrieveError {
            get {
                return ResourceManager.GetString("KeyRetrieveError", resourceCulture);
            }
        }
        
        public static string KeyStoreError {
            get {
                return ResourceManager.GetString("KeyStoreError", resourceCulture);
            }
        }
        
        public static string LockedOut {
            get {
                return ResourceManager.GetString("LockedOut", resourceCulture);
            }
        }
        
        public static string LoginAlreadyAssociated {
            get {
                return ResourceManager.GetString("LoginAlreadyAssociated", resourceCulture);
            }
        }
        
        public static string LogOutFailed {
            get {
                return ResourceManager.GetString("LogOutFailed", resourceCulture);
            }
        }
        
        public static string PasswordRequiresDigit {
            get {
                return ResourceManager.GetString("PasswordRequiresDigit", resourceCulture);
            }
        }
        
        public static string PasswordRequiresLower {
            get {
                return ResourceManager.GetString("PasswordRequiresLower", resourceCulture);
            }
        }
        
        public static string PasswordRequiresNonAlphanumeric {
            get {
                return ResourceManager.GetString("PasswordRequiresNonAlphanumeric", resourceCulture);
            }
        }
        
        public static string PasswordRequiresUniqueChars {
            get {
                return ResourceManager.GetString("PasswordRequiresUniqueChars", resourceCulture);
            }
        }
        
        public static string PasswordRequiresUpper {
            get {
                return ResourceManager.GetString("PasswordRequiresUpper", resourceCulture);
            }
        }
        
        public static string PasswordTooShort {
            get {
                return ResourceManager.GetString("PasswordTooShort", resourceCulture);
            }
        }
        
        public static string RecoveryCodeRedemptionFailed {
            get {
                return ResourceManager.GetString("RecoveryCodeRedemptionFailed", resourceCulture);
            }
        }
        
        public static string ResetPassword {
            get {
                return ResourceManager.GetString("ResetPassword", resourceCulture);
            }
        }
        
        public static string ResetPasswordEmailActionRequest {
            get {
                return ResourceManager.GetString("ResetPasswordEmailActionRequest", resourceCulture);
            }
        }
        
        public static string ResetPasswordEmailReason {
            get {
                return ResourceManager.GetString("ResetPasswordEmailReason", resourceCulture);
            }
        }
        
        public static string ResetPasswordEmailSubject {
            get {
                return ResourceManager.GetString("ResetPasswordEmailSubject", resourceCulture);
            }
        }
        
        public static string ResetPasswordEmailTitle {
            get {
                return ResourceManager.GetString("ResetPasswordEmailTitle", resourceCulture);
            }
        }
        
        public static string SettingCannotBeFound {
            get {
                return ResourceManager.GetString("SettingCannotBeFound", resourceCulture);
            }
        }
        
        public static string SettingKeyCannotBeEmpty {
            get {
                return ResourceManager.GetString("SettingKeyCannotBeEmpty", resourceCulture);
            }
        }
        
        public static string SettingValueIsInvalid {
            get {
                return ResourceManager.GetString("SettingValueIsInvalid", resourceCulture);
            }
        }
        
        public static string SettingValueShouldBeInRange {
            get {
                return ResourceManager.GetString("SettingValueShouldBeInRange", resourceCulture);
            }
        }
        
        public static string SignInNotAllowed {
            get {
                return ResourceManager.GetString("SignInNotAllowed", resourceCulture);
            }
        }
        
        public static string StoreNotIUserEmailStore {
            get {
                return ResourceManager.GetString("StoreNotIUserEmailStore", resourceCulture);
            }
        }
        
        public static string StoreNotIUserLockoutStore {
            get {
                return ResourceManager.GetString("StoreNotIUserLockoutStore", resourceCulture);
            }
        }
        
        public static string StoreNotIUserLoginStore {
            get {
                return ResourceManager.GetString("StoreNotIUserLoginStore", resourceCulture);
            }
        }
        
        public static string StoreNotIUserPasswordStore {
            get {
                return ResourceManager.GetString("StoreNotIUserPasswordStore", resourceCulture);
            }
        }
        
        public static string UserAlreadyHasPassword {
            get {
                return ResourceManager.GetString("UserAlreadyHasPassword", resourceCulture);
            }
        }
        
        public static string UserAlreadyInRole {
            get {
                return ResourceManager.GetString("UserAlreadyInRole", resourceCulture);
            }
        }
        
        public static string UserCollectionTooLarge {
            get {
                return ResourceManager.GetString("UserCollectionTooLarge", resourceCulture);
            }
        }
        
        public static string UserLockoutNotEnabled {
            get {
                return ResourceManager.GetString("UserLockoutNotEnabled", resourceCulture);
            }
        }
        
        public static string UserLoginFailed {
            get {
                return ResourceManager.GetString("UserLoginFailed", resourceCulture);
            }
        }
        
        public static string UserMustBeInEveryoneGroup {
            get {
                return ResourceManager.GetString("UserMustBeInEveryoneGroup", resourceCulture);
            }
        }
        
        public static string UserNotFound {
            get {
                return ResourceManager.GetString("UserNotFound", resourceCulture);
            }
        }
        
        public static string UserNotInRole {
            get {
                return ResourceManager.GetString("UserNotInRole", resourceCulture);
            }
        }
        
        public static string UsersCollectionEmpty {
            get {
                return ResourceManager.GetString("UsersCollectionEmpty", resourceCulture);
            }
        }
        
        public static string DomainUnreachable {
            get {
                return ResourceManager.GetString("DomainUnreachable", resourceCulture);
            }
        }
        
        public static string InvalidADConfig {
            get {
                return ResourceManager.GetString("InvalidADConfig", resourceCulture);
            }
        }
    }
}
