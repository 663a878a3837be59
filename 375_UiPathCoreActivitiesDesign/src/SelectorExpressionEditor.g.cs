#pragma warning disable 1591

namespace UiPath.Core.Activities.Design {
    
    
    /// <summary>
    /// SelectorExpressionEditor
    /// </summary>
    public partial class SelectorExpressionEditor : System.Activities.Presentation.WorkflowElementDialog, System.Windows.Markup.IComponentConnector {
        
        #line 10 ".\..\Windows\SelectorExpressionEditor.xaml"
        internal System.Activities.Presentation.View.ExpressionTextBox SelectorExpressionTextBox;
        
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
            System.Uri resourceLocater = new System.Uri("/UiPath.Core.Activities.Design;component/windows/selectorexpressioneditor.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 ".\..\Windows\SelectorExpressionEditor.xaml"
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
            
            #line 6 ".\..\Windows\SelectorExpressionEditor.xaml"
            ((UiPath.Core.Activities.Design.SelectorExpressionEditor)(target)).Loaded += new System.Windows.RoutedEventHandler(this.WorkflowElementDialog_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            this.SelectorExpressionTextBox = ((System.Activities.Presentation.View.ExpressionTextBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
