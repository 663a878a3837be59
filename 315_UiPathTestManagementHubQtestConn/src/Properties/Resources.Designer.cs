namespace UiPath.TestManagementHub.Qtest.Connector.Properties {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Globalization;
    
    
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.TestManagementHub.Qtest.Connector.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ConfigFormManageTestCasesInQtest {
            get {
                return ResourceManager.GetString("ConfigFormManageTestCasesInQtest", resourceCulture);
            }
        }
        
        internal static string ConfigFormPassword {
            get {
                return ResourceManager.GetString("ConfigFormPassword", resourceCulture);
            }
        }
        
        internal static string ConfigFormProjectId {
            get {
                return ResourceManager.GetString("ConfigFormProjectId", resourceCulture);
            }
        }
        
        internal static string ConfigFormRequirementTypes {
            get {
                return ResourceManager.GetString("ConfigFormRequirementTypes", resourceCulture);
            }
        }
        
        internal static string ConfigFormServerUrl {
            get {
                return ResourceManager.GetString("ConfigFormServerUrl", resourceCulture);
            }
        }
        
        internal static string ConfigFormUsername {
            get {
                return ResourceManager.GetString("ConfigFormUsername", resourceCulture);
            }
        }

        internal static string ConfigFromDefectType {
        	get {
        		return ResourceManager.GetString("ConfigFromDefectType", resourceCulture);
        	}
        }
    }
}
