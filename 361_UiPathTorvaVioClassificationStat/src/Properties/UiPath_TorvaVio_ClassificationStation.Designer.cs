namespace UiPath.TorvaVio.ClassificationStation.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   Written with the strings this part's files name (its own resource files were not in the sources).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UiPath_TorvaVio_ClassificationStation {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal UiPath_TorvaVio_ClassificationStation() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.TorvaVio.ClassificationStation.Properties.UiPath.TorvaVio.ClassificationStation", typeof(UiPath_TorvaVio_ClassificationStation).Assembly);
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
        
        public static string Document_ExceptionReportSaveFailedMessage {
            get {
                return ResourceManager.GetString("Document_ExceptionReportSaveFailedMessage", resourceCulture);
            }
        }
        
        public static string FieldClassification_ThereWasAnErrorSubmittingTheClassificationData {
            get {
                return ResourceManager.GetString("FieldClassification_ThereWasAnErrorSubmittingTheClassificationData", resourceCulture);
            }
        }

        public static string ContentNotFoundException {
            get {
                return ResourceManager.GetString("ContentNotFoundException", resourceCulture);
            }
        }
        
        public static string ErrorValidatingDocumentException {
            get {
                return ResourceManager.GetString("ErrorValidatingDocumentException", resourceCulture);
            }
        }
        
        public static string UnableToRetrieveClassificationResultsException {
            get {
                return ResourceManager.GetString("UnableToRetrieveClassificationResultsException", resourceCulture);
            }
        }
        
        public static string UnableToRetrieveExceptionReportException {
            get {
                return ResourceManager.GetString("UnableToRetrieveExceptionReportException", resourceCulture);
            }
        }
        
        public static string WindowTitle {
            get {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }
    }
}
