namespace UiPath.Studio.Plugin.Workflow.QA.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class WorkflowDocumentTemplates {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WorkflowDocumentTemplates() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Studio.Plugin.Workflow.QA.Properties.WorkflowDocumentTemplates", typeof(WorkflowDocumentTemplates).Assembly);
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
        
        internal static string CSharpTestCase {
            get {
                return ResourceManager.GetString("CSharpTestCase", resourceCulture);
            }
        }
        
        internal static string CSharpTestCaseFromWorkflow {
            get {
                return ResourceManager.GetString("CSharpTestCaseFromWorkflow", resourceCulture);
            }
        }
        
        internal static string TestCase {
            get {
                return ResourceManager.GetString("TestCase", resourceCulture);
            }
        }
        
        internal static string TestCaseFromWorkflow {
            get {
                return ResourceManager.GetString("TestCaseFromWorkflow", resourceCulture);
            }
        }
    }
}
