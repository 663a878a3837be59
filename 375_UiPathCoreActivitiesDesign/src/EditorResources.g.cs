#pragma warning disable 1591

namespace UiPath.Core.Activities.Design {
    
    
    /// <summary>
    /// EditorResources
    /// </summary>
    public partial class EditorResources : System.Windows.ResourceDictionary, System.Windows.Markup.IComponentConnector {
        
        private static System.Windows.ResourceDictionary s_resources;
        
        private bool _contentLoaded;
        
        internal static System.Windows.ResourceDictionary GetResources() {
            if ((s_resources == null)) {
                s_resources = new EditorResources();
            }
            return s_resources;
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/UiPath.Core.Activities.Design;component/editors/editorresources.xaml", System.UriKind.Relative);
            
            #line 1 ".\..\Editors\EditorResources.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
