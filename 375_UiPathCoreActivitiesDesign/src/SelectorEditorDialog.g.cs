#pragma warning disable 1591

namespace UiPath.Core.Activities.Design {
    
    
    /// <summary>
    /// SelectorEditorDialog
    /// </summary>
    public partial class SelectorEditorDialog : System.Activities.Presentation.WorkflowElementDialog, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        #line 8 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.TextBlock AttachToLiveTextBlock;
        
        #line default
        #line hidden
        
        #line 14 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.DockPanel SelectorInfoDockPanel;
        
        #line default
        #line hidden
        
        #line 46 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.Grid SelectorGrid;
        
        #line default
        #line hidden
        
        #line 48 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.RowDefinition AttributesRow;
        
        #line default
        #line hidden
        
        #line 53 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.RowDefinition SelectorRow;
        
        #line default
        #line hidden
        
        #line 56 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.Expander AttributesExpander;
        
        #line default
        #line hidden
        
        #line 124 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.Expander SelectorExpander;
        
        #line default
        #line hidden
        
        #line 143 ".\..\Windows\SelectorEditorDialog.xaml"
        internal System.Windows.Controls.TextBlock OpenUiExplorerTextBlock;
        
        #line default
        #line hidden
        
        #line 168 ".\..\Windows\SelectorEditorDialog.xaml"
        internal ICSharpCode.AvalonEdit.TextEditor SelectorTextEditor;
        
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
            System.Uri resourceLocater = new System.Uri("/UiPath.Core.Activities.Design;component/windows/selectoreditordialog.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 ".\..\Windows\SelectorEditorDialog.xaml"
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
            
            #line 6 ".\..\Windows\SelectorEditorDialog.xaml"
            ((System.Windows.Controls.TextBlock)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.ValidateTextBlock_MouseDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.AttachToLiveTextBlock = ((System.Windows.Controls.TextBlock)(target));
            
            #line 8 ".\..\Windows\SelectorEditorDialog.xaml"
            this.AttachToLiveTextBlock.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.AttachToLiveTextBlock_MouseDown);
            
            #line default
            #line hidden
            return;
            case 3:
            this.SelectorInfoDockPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 4:
            this.SelectorGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.AttributesRow = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 6:
            this.SelectorRow = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 7:
            this.AttributesExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 10:
            this.SelectorExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 11:
            this.OpenUiExplorerTextBlock = ((System.Windows.Controls.TextBlock)(target));
            
            #line 143 ".\..\Windows\SelectorEditorDialog.xaml"
            this.OpenUiExplorerTextBlock.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OpenUiExplorerTextBlock_MouseDown);
            
            #line default
            #line hidden
            return;
            case 12:
            this.SelectorTextEditor = ((ICSharpCode.AvalonEdit.TextEditor)(target));
            
            #line 168 ".\..\Windows\SelectorEditorDialog.xaml"
            this.SelectorTextEditor.LostFocus += new System.Windows.RoutedEventHandler(this.SelectorText_LostFocus);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 8:
            
            #line 95 ".\..\Windows\SelectorEditorDialog.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Checked += new System.Windows.RoutedEventHandler(this.CheckBox_Checked);
            
            #line default
            #line hidden
            
            #line 95 ".\..\Windows\SelectorEditorDialog.xaml"
            ((System.Windows.Controls.CheckBox)(target)).Unchecked += new System.Windows.RoutedEventHandler(this.CheckBox_Unchecked);
            
            #line default
            #line hidden
            break;
            case 9:
            
            #line 111 ".\..\Windows\SelectorEditorDialog.xaml"
            ((System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.SelectorValueTextBox_LostFocus);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
