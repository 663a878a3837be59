#pragma warning disable CS1591
#pragma warning disable CS0269
#pragma warning disable CS0108
#pragma warning disable CS8618

namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep {
    
    
    /// <summary>
    /// SourcePreviewControl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
    internal partial class SourcePreviewControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 11 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
        internal System.Windows.Controls.Border RefApplicationDetails;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
        internal System.Windows.Controls.Grid RefContent;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
        internal UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls.ApolloButton RefPageRangeButton;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup RefPopup;
        
        #line default
        #line hidden
        
        
        #line 42 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
        internal UiPath.ClipboardAI.Controls.Ribbon.DefaultStep.AppPreviewPopupControl RefPopupContent;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/UiPath.ClipboardAI;V25.2.0.0;component/controls/ribbon/defaultstep/sourceprevi" +
                    "ewcontrol.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.RefApplicationDetails = ((System.Windows.Controls.Border)(target));
            
            #line 11 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            this.RefApplicationDetails.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnRefApplicationDetailsMouseEnter);
            
            #line default
            #line hidden
            
            #line 12 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            this.RefApplicationDetails.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnRefApplicationDetailsMouseLeave);
            
            #line default
            #line hidden
            
            #line 14 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            this.RefApplicationDetails.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.RefApplicationDetails_OnMouseLeftButtonDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.RefContent = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.RefPageRangeButton = ((UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls.ApolloButton)(target));
            
            #line 31 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            this.RefPageRangeButton.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnRefPageRangeButtonMouseEnter);
            
            #line default
            #line hidden
            
            #line 32 "..\..\..\..\Controls\Ribbon\DefaultStep\SourcePreviewControl.xaml"
            this.RefPageRangeButton.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnRefPageRangeButtonMouseLeave);
            
            #line default
            #line hidden
            return;
            case 4:
            this.RefPopup = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup)(target));
            return;
            case 5:
            this.RefPopupContent = ((UiPath.ClipboardAI.Controls.Ribbon.DefaultStep.AppPreviewPopupControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591
