#pragma warning disable 1591

namespace UiPath.Core.Activities.Design {
    
    
    /// <summary>
    /// XMLEditorDialog
    /// </summary>
    public partial class XMLEditorDialog : System.Activities.Presentation.WorkflowElementDialog, System.Windows.Markup.IComponentConnector {
        
        #line 10 ".\..\Windows\XMLEditorDialog.xaml"
        internal ICSharpCode.AvalonEdit.TextEditor AvalonEditor;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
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
            System.Uri resourceLocater = new System.Uri("/UiPath.Core.Activities.Design;component/windows/xmleditordialog.xaml", System.UriKind.Relative);
            
            #line 1 ".\..\Windows\XMLEditorDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.AvalonEditor = ((ICSharpCode.AvalonEdit.TextEditor)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
