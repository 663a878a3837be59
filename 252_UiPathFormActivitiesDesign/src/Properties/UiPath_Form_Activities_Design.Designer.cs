namespace UiPath.Form.Activities.Design.Properties {
    /// <summary>
    ///   Клас за изразен, слабо типизиран ресурс, който се използва за пренареждане и търсене на локализирани низове и т.н.
    /// </summary>
    // Този клас е генериран автоматично от инструмент за изграждане на класове, като StronglyTypedResourceBuilder
    // чрез инструмент като ResGen или Visual Studio.
    // За да добавите или премахнете член, редактирайте файла .ResX след което стартирайте ResGen
    // с опцията /str или предварително изградете проекта си с Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class UiPath_Form_Activities_Design {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UiPath_Form_Activities_Design() {
        }
        
        /// <summary>
        ///   Връща кеширания екземпляр ResourceManager, използван от този клас.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UiPath.Form.Activities.Design.Properties.UiPath.Form.Activities.Design", typeof(UiPath_Form_Activities_Design).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Презаписва текущото CurrentUICulture свойство на текущата нишка за всички
        ///   извиквания за търсене на ресурси съвместно с този клас със силно зададен тип.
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
        
        public static string CategoryDialog {
            get {
                return ResourceManager.GetString("CategoryDialog", resourceCulture);
            }
        }
        
        public static string CategoryForms {
            get {
                return ResourceManager.GetString("CategoryForms", resourceCulture);
            }
        }
        
        public static string CategorySystem {
            get {
                return ResourceManager.GetString("CategorySystem", resourceCulture);
            }
        }
        
        public static string Collection {
            get {
                return ResourceManager.GetString("Collection", resourceCulture);
            }
        }
        
        public static string FormAcitivtyDoubleClickToViewLabel {
            get {
                return ResourceManager.GetString("FormAcitivtyDoubleClickToViewLabel", resourceCulture);
            }
        }
        
        public static string FormActivityDescription {
            get {
                return ResourceManager.GetString("FormActivityDescription", resourceCulture);
            }
        }
        
        public static string FormActivityDesignerLabel {
            get {
                return ResourceManager.GetString("FormActivityDesignerLabel", resourceCulture);
            }
        }
        
        public static string FormActivityDisplayName {
            get {
                return ResourceManager.GetString("FormActivityDisplayName", resourceCulture);
            }
        }
        
        public static string FormActivityDropActivityHereLabel {
            get {
                return ResourceManager.GetString("FormActivityDropActivityHereLabel", resourceCulture);
            }
        }
        
        public static string UpdateSchemaMessage {
            get {
                return ResourceManager.GetString("UpdateSchemaMessage", resourceCulture);
            }
        }
        
        public static string UpdateSchemaTitle {
            get {
                return ResourceManager.GetString("UpdateSchemaTitle", resourceCulture);
            }
        }
    }
}
