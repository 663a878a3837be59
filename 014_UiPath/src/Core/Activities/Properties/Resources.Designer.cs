namespace UiPath.Core.Activities.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Core.Activities.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ActivityTimeoutMessage {
            get {
                return ResourceManager.GetString("ActivityTimeoutMessage", resourceCulture);
            }
        }

        internal static string AnchorName {
            get {
                return ResourceManager.GetString("AnchorName", resourceCulture);
            }
        }

        internal static string BreakBookmark {
            get {
                return ResourceManager.GetString("BreakBookmark", resourceCulture);
            }
        }

        internal static string BrowserNotSetMessage {
            get {
                return ResourceManager.GetString("BrowserNotSetMessage", resourceCulture);
            }
        }

        internal static string ContextItemName {
            get {
                return ResourceManager.GetString("ContextItemName", resourceCulture);
            }
        }

        internal static string ElementNotSetException {
            get {
                return ResourceManager.GetString("ElementNotSetException", resourceCulture);
            }
        }

        internal static string ElementPositionEmpty {
            get {
                return ResourceManager.GetString("ElementPositionEmpty", resourceCulture);
            }
        }

        internal static string EmptyRequiredArgumentErrorMessage {
            get {
                return ResourceManager.GetString("EmptyRequiredArgumentErrorMessage", resourceCulture);
            }
        }

        internal static string ExceptionRobotInstanceId {
            get {
                return ResourceManager.GetString("ExceptionRobotInstanceId", resourceCulture);
            }
        }

        internal static string InvalidAssetType {
            get {
                return ResourceManager.GetString("InvalidAssetType", resourceCulture);
            }
        }

        internal static string InvalidAssetTypeShouldUseCredentials {
            get {
                return ResourceManager.GetString("InvalidAssetTypeShouldUseCredentials", resourceCulture);
            }
        }

        internal static string InvalidJSON {
            get {
                return ResourceManager.GetString("InvalidJSON", resourceCulture);
            }
        }

        internal static string InvalidResultFor {
            get {
                return ResourceManager.GetString("InvalidResultFor", resourceCulture);
            }
        }

        internal static string InvokeInvalidWorkflowMessage {
            get {
                return ResourceManager.GetString("InvokeInvalidWorkflowMessage", resourceCulture);
            }
        }

        internal static string IsVisibleFromStyle {
            get {
                return ResourceManager.GetString("IsVisibleFromStyle", resourceCulture);
            }
        }

        internal static string MediaType {
            get {
                return ResourceManager.GetString("MediaType", resourceCulture);
            }
        }

        internal static string MissingJSONPayload {
            get {
                return ResourceManager.GetString("MissingJSONPayload", resourceCulture);
            }
        }

        internal static string MultipleMissingPermissionsMessage {
            get {
                return ResourceManager.GetString("MultipleMissingPermissionsMessage", resourceCulture);
            }
        }

        internal static string ODataAddQueueItemPath {
            get {
                return ResourceManager.GetString("ODataAddQueueItemPath", resourceCulture);
            }
        }

        internal static string ODataSetTransactionProgressPath {
            get {
                return ResourceManager.GetString("ODataSetTransactionProgressPath", resourceCulture);
            }
        }

        internal static string ODataSetTransactionStatusPath {
            get {
                return ResourceManager.GetString("ODataSetTransactionStatusPath", resourceCulture);
            }
        }

        internal static string ODataStartTransactionPath {
            get {
                return ResourceManager.GetString("ODataStartTransactionPath", resourceCulture);
            }
        }

        internal static string ODataSystemErrorsPath {
            get {
                return ResourceManager.GetString("ODataSystemErrorsPath", resourceCulture);
            }
        }

        internal static string OneMissingPermissionMessage {
            get {
                return ResourceManager.GetString("OneMissingPermissionMessage", resourceCulture);
            }
        }

        internal static string OrchestratorCompatibility {
            get {
                return ResourceManager.GetString("OrchestratorCompatibility", resourceCulture);
            }
        }

        internal static string OrchestratorNotFoundMessage {
            get {
                return ResourceManager.GetString("OrchestratorNotFoundMessage", resourceCulture);
            }
        }

        internal static string QueueItemsNotNew {
            get {
                return ResourceManager.GetString("QueueItemsNotNew", resourceCulture);
            }
        }

        internal static string QueueNotFound {
            get {
                return ResourceManager.GetString("QueueNotFound", resourceCulture);
            }
        }

        internal static string RegistrationErrorMessage {
            get {
                return ResourceManager.GetString("RegistrationErrorMessage", resourceCulture);
            }
        }

        internal static string RobotInstanceId {
            get {
                return ResourceManager.GetString("RobotInstanceId", resourceCulture);
            }
        }

        internal static string RobotUnauthorized {
            get {
                return ResourceManager.GetString("RobotUnauthorized", resourceCulture);
            }
        }

        internal static string ServiceError {
            get {
                return ResourceManager.GetString("ServiceError", resourceCulture);
            }
        }

        internal static string TextNotFoundMessage {
            get {
                return ResourceManager.GetString("TextNotFoundMessage", resourceCulture);
            }
        }

        internal static string TooManyItemsFound {
            get {
                return ResourceManager.GetString("TooManyItemsFound", resourceCulture);
            }
        }

        internal static string UnavailableAsset {
            get {
                return ResourceManager.GetString("UnavailableAsset", resourceCulture);
            }
        }

        internal static string ValueNotSetForArgument {
            get {
                return ResourceManager.GetString("ValueNotSetForArgument", resourceCulture);
            }
        }

        internal static string WindowNotSetMessage {
            get {
                return ResourceManager.GetString("WindowNotSetMessage", resourceCulture);
            }
        }
    }
}
