namespace UiPath.TestManagementHub.Redmine.Connector.Properties {
    /// <summary>
    ///   Clasă de resurse strong-typed pentru căutarea şirurilor localizate etc.
    /// </summary>
    // StronglyTypedResourceBuilder generată automat prin intermediul clasei StronglyTypedResourceBuilder
    // prin intermediul unui instrument cum ar fi ResGen sau Visual Studio.
    // Pentru a adăuga sau elimina un membru, editați fişierul .ResX, apoi rulaţi din nou ResGen
    // cu opţiunea /str sau recompilaţi proiectul VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Întoarce instanţa din cache ResourceManager utilizată de această clasă.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.TestManagementHub.Redmine.Connector.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Înlocuieşte proprietatea CurrentUICulture a firului curent pentru toate
        ///   căutările de resurse utilizând această clasă de resurse strong-typed.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Fetch Defect Trackers.
        /// </summary>
        internal static string ConfigFormDefectTracker {
            get {
                return ResourceManager.GetString("ConfigFormDefectTracker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Password.
        /// </summary>
        internal static string ConfigFormPassword {
            get {
                return ResourceManager.GetString("ConfigFormPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Polling Interval.
        /// </summary>
        internal static string ConfigFormPollingInterval {
            get {
                return ResourceManager.GetString("ConfigFormPollingInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Project Identifier.
        /// </summary>
        internal static string ConfigFormProjectIdentifier {
            get {
                return ResourceManager.GetString("ConfigFormProjectIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Fetch Requirement Trackers.
        /// </summary>
        internal static string ConfigFormRequirementTrackers {
            get {
                return ResourceManager.GetString("ConfigFormRequirementTrackers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Server Url.
        /// </summary>
        internal static string ConfigFormServerUrl {
            get {
                return ResourceManager.GetString("ConfigFormServerUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caută după un şir de caractere localizat similar cu Username.
        /// </summary>
        internal static string ConfigFormUsername {
            get {
                return ResourceManager.GetString("ConfigFormUsername", resourceCulture);
            }
        }
    }
}
