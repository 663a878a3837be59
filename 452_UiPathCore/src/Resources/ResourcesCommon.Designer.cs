namespace UiPath.Core.Resources {
    using System;
    
    
    /// <summary>
    ///   Clasă de resursă tipizată, pentru a căuta șiruri care depind de limbă etc.
    /// </summary>
    // Această clasă a fost generată automat de clasa StronglyTypedResourceBuilder.
    // prin intermediul unui instrument precum ResGen sau Visual Studio.
    // Pentru a adăuga sau a elimina un membru, editați fișierul .ResX, apoi rulați ResGen
    // cu opțiunea /str sau recompilați proiectul VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourcesCommon {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourcesCommon() {
        }
        
        /// <summary>
        ///   Returnează instanța în cache a ResourceManager utilizată de această clasă.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Core.Resources.ResourcesCommon", typeof(ResourcesCommon).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Înlocuiește proprietatea CurrentUICulture a thread-ului curent pentru toate
        ///   căutările de resurse utilizând această clasă de resursă tipizată.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string Audit_Assets {
            get {
                return ResourceManager.GetString("Audit_Assets", resourceCulture);
            }
        }
        
        public static string Audit_Comments {
            get {
                return ResourceManager.GetString("Audit_Comments", resourceCulture);
            }
        }
        
        public static string Audit_Environments {
            get {
                return ResourceManager.GetString("Audit_Environments", resourceCulture);
            }
        }
        
        public static string Audit_Jobs {
            get {
                return ResourceManager.GetString("Audit_Jobs", resourceCulture);
            }
        }
        
        public static string Audit_License {
            get {
                return ResourceManager.GetString("Audit_License", resourceCulture);
            }
        }
        
        public static string Audit_OrganizationUnit {
            get {
                return ResourceManager.GetString("Audit_OrganizationUnit", resourceCulture);
            }
        }
        
        public static string Audit_Packages {
            get {
                return ResourceManager.GetString("Audit_Packages", resourceCulture);
            }
        }
        
        public static string Audit_Processes {
            get {
                return ResourceManager.GetString("Audit_Processes", resourceCulture);
            }
        }
        
        public static string Audit_Queues {
            get {
                return ResourceManager.GetString("Audit_Queues", resourceCulture);
            }
        }
        
        public static string Audit_RegisteredTenant {
            get {
                return ResourceManager.GetString("Audit_RegisteredTenant", resourceCulture);
            }
        }
        
        public static string Audit_Robots {
            get {
                return ResourceManager.GetString("Audit_Robots", resourceCulture);
            }
        }
        
        public static string Audit_Roles {
            get {
                return ResourceManager.GetString("Audit_Roles", resourceCulture);
            }
        }
        
        public static string Audit_Schedules {
            get {
                return ResourceManager.GetString("Audit_Schedules", resourceCulture);
            }
        }
        
        public static string Audit_Settings {
            get {
                return ResourceManager.GetString("Audit_Settings", resourceCulture);
            }
        }
        
        public static string Audit_Tenant {
            get {
                return ResourceManager.GetString("Audit_Tenant", resourceCulture);
            }
        }
        
        public static string Audit_UserAssociated {
            get {
                return ResourceManager.GetString("Audit_UserAssociated", resourceCulture);
            }
        }
        
        public static string Audit_UserAssociatedOrganizationUnits {
            get {
                return ResourceManager.GetString("Audit_UserAssociatedOrganizationUnits", resourceCulture);
            }
        }
        
        public static string Audit_UserAssociatedRobot {
            get {
                return ResourceManager.GetString("Audit_UserAssociatedRobot", resourceCulture);
            }
        }
        
        public static string Audit_UserAssociatedUserRoles {
            get {
                return ResourceManager.GetString("Audit_UserAssociatedUserRoles", resourceCulture);
            }
        }
        
        public static string Audit_UserAssociatedUsers {
            get {
                return ResourceManager.GetString("Audit_UserAssociatedUsers", resourceCulture);
            }
        }
        
        public static string Audit_UserChangedPassword {
            get {
                return ResourceManager.GetString("Audit_UserChangedPassword", resourceCulture);
            }
        }
        
        public static string Audit_UserChangedStatus {
            get {
                return ResourceManager.GetString("Audit_UserChangedStatus", resourceCulture);
            }
        }
        
        public static string Audit_UserCreated {
            get {
                return ResourceManager.GetString("Audit_UserCreated", resourceCulture);
            }
        }
        
        public static string Audit_UserDeleted {
            get {
                return ResourceManager.GetString("Audit_UserDeleted", resourceCulture);
            }
        }
        
        public static string Audit_UserDisabled {
            get {
                return ResourceManager.GetString("Audit_UserDisabled", resourceCulture);
            }
        }
        
        public static string Audit_UserEnabled {
            get {
                return ResourceManager.GetString("Audit_UserEnabled", resourceCulture);
            }
        }
        
        public static string Audit_UserImportedUsers {
            get {
                return ResourceManager.GetString("Audit_UserImportedUsers", resourceCulture);
            }
        }
        
        public static string Audit_UserRemovedVersions {
            get {
                return ResourceManager.GetString("Audit_UserRemovedVersions", resourceCulture);
            }
        }
        
        public static string Audit_Users {
            get {
                return ResourceManager.GetString("Audit_Users", resourceCulture);
            }
        }
        
        public static string Audit_Users_Trimmed {
            get {
                return ResourceManager.GetString("Audit_Users_Trimmed", resourceCulture);
            }
        }
        
        public static string Audit_UserSetActive {
            get {
                return ResourceManager.GetString("Audit_UserSetActive", resourceCulture);
            }
        }
        
        public static string Audit_UserSetDeactivated {
            get {
                return ResourceManager.GetString("Audit_UserSetDeactivated", resourceCulture);
            }
        }
        
        public static string Audit_UserSetRobots {
            get {
                return ResourceManager.GetString("Audit_UserSetRobots", resourceCulture);
            }
        }
        
        public static string Audit_UserStarted {
            get {
                return ResourceManager.GetString("Audit_UserStarted", resourceCulture);
            }
        }
        
        public static string Audit_UserStopped {
            get {
                return ResourceManager.GetString("Audit_UserStopped", resourceCulture);
            }
        }
        
        public static string Audit_UserUpdated {
            get {
                return ResourceManager.GetString("Audit_UserUpdated", resourceCulture);
            }
        }
        
        public static string Audit_UserUploaded {
            get {
                return ResourceManager.GetString("Audit_UserUploaded", resourceCulture);
            }
        }
        
        public static string Component {
            get {
                return ResourceManager.GetString("Component", resourceCulture);
            }
        }
        
        public static string Operation {
            get {
                return ResourceManager.GetString("Operation", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
    }
}
