namespace UiPath.Semantic.Activities.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the activities'
    ///   names, categories and properties (Resources.resx beside this file).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Semantic.Activities.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        ///   Looks up a localized string similar to Extract Unstructured Data.
        /// </summary>
        internal static string ActivityNameSemanticExtractSchema {
            get {
                return ResourceManager.GetString("ActivityNameSemanticExtractSchema", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extracts the fields that a schema names from a text, a file or a UI element..
        /// </summary>
        internal static string ActivityDescriptionSemanticExtractSchema {
            get {
                return ResourceManager.GetString("ActivityDescriptionSemanticExtractSchema", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Common.
        /// </summary>
        internal static string CategoryCommon {
            get {
                return ResourceManager.GetString("CategoryCommon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Input.
        /// </summary>
        internal static string CategoryInput {
            get {
                return ResourceManager.GetString("CategoryInput", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Output.
        /// </summary>
        internal static string CategoryOutput {
            get {
                return ResourceManager.GetString("CategoryOutput", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ContinueOnError.
        /// </summary>
        internal static string PropertyContinueOnError {
            get {
                return ResourceManager.GetString("PropertyContinueOnError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to If set, continue executing the remaining activities even if the current activity has failed..
        /// </summary>
        internal static string PropertyContinueOnErrorDescription {
            get {
                return ResourceManager.GetString("PropertyContinueOnErrorDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        internal static string PropertyText {
            get {
                return ResourceManager.GetString("PropertyText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The text to extract the data from..
        /// </summary>
        internal static string PropertySourceTextDescription {
            get {
                return ResourceManager.GetString("PropertySourceTextDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to FilePath.
        /// </summary>
        internal static string PropertyFilePath {
            get {
                return ResourceManager.GetString("PropertyFilePath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The path of the file to extract the data from..
        /// </summary>
        internal static string PropertySourceFilePathDescription {
            get {
                return ResourceManager.GetString("PropertySourceFilePathDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Schema.
        /// </summary>
        internal static string PropertySchema {
            get {
                return ResourceManager.GetString("PropertySchema", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The fields to extract, as comma-separated values..
        /// </summary>
        internal static string PropertySchemaDescription {
            get {
                return ResourceManager.GetString("PropertySchemaDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ExtractedData.
        /// </summary>
        internal static string PropertySchemaData {
            get {
                return ResourceManager.GetString("PropertySchemaData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The data extracted for the fields of the schema..
        /// </summary>
        internal static string PropertySchemaDataDescription {
            get {
                return ResourceManager.GetString("PropertySchemaDataDescription", resourceCulture);
            }
        }
    }
}
