#pragma warning disable CS1591
#pragma warning disable CS0269
#pragma warning disable CS0108
#pragma warning disable CS8618

namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep {
    
    
    /// <summary>
    /// DefaultRibbonToolbarStepView
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
    internal partial class DefaultRibbonToolbarStepView : System.Windows.Controls.UserControl, UiPath.ClipboardAI.Controls.Ribbon.Contracts.IRibbonStepWithComponentsView, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 30 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton RefIndicateSourceButton;
        
        #line default
        #line hidden
        
        
        #line 32 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton RefCancelIndicateButton;
        
        #line default
        #line hidden
        
        
        #line 34 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton RefIndicateRegionButton;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton RefClipboardHistoryToggleButton;
        
        #line default
        #line hidden
        
        
        #line 40 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls.ApolloButton RefIndicateDestinationButton;
        
        #line default
        #line hidden
        
        
        #line 43 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton RefPasteToggleButton;
        
        #line default
        #line hidden
        
        
        #line 46 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton RefSettingsToggleButton;
        
        #line default
        #line hidden
        
        
        #line 48 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup RefSettingsPopup;
        
        #line default
        #line hidden
        
        
        #line 54 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.StackPanel RefSettingsPopupContent;
        
        #line default
        #line hidden
        
        
        #line 58 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup RefPastePopup;
        
        #line default
        #line hidden
        
        
        #line 65 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.StackPanel RefPastePopupContent;
        
        #line default
        #line hidden
        
        
        #line 68 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton RefIndicateDestinationWithMapperButton;
        
        #line default
        #line hidden
        
        
        #line 71 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup RefClipboardHistoryPopup;
        
        #line default
        #line hidden
        
        
        #line 78 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.StackPanel RefHistoryPopupContent;
        
        #line default
        #line hidden
        
        
        #line 83 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.TextBlock RefSelectDataSource;
        
        #line default
        #line hidden
        
        
        #line 92 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
        internal System.Windows.Controls.ListView RefListView;
        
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
            System.Uri resourceLocater = new System.Uri("/UiPath.ClipboardAI;V25.2.0.0;component/controls/ribbon/defaultstep/defaultri" +
                    "bbontoolbarstepview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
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
            this.RefIndicateSourceButton = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton)(target));
            
            #line 30 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateSourceButton.AddHandler(System.Windows.Controls.ToolTipService.ToolTipOpeningEvent, new System.Windows.Controls.ToolTipEventHandler(this.OnKeyboardFocusedElementTooltipShown));
            
            #line default
            #line hidden
            return;
            case 2:
            this.RefCancelIndicateButton = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton)(target));
            
            #line 32 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefCancelIndicateButton.AddHandler(System.Windows.Controls.ToolTipService.ToolTipOpeningEvent, new System.Windows.Controls.ToolTipEventHandler(this.OnKeyboardFocusedElementTooltipShown));
            
            #line default
            #line hidden
            return;
            case 3:
            this.RefIndicateRegionButton = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton)(target));
            
            #line 34 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateRegionButton.AddHandler(System.Windows.Controls.ToolTipService.ToolTipOpeningEvent, new System.Windows.Controls.ToolTipEventHandler(this.OnKeyboardFocusedElementTooltipShown));
            
            #line default
            #line hidden
            return;
            case 4:
            this.RefClipboardHistoryToggleButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 5:
            this.RefIndicateDestinationButton = ((UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls.ApolloButton)(target));
            
            #line 40 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateDestinationButton.AddHandler(System.Windows.Controls.ToolTipService.ToolTipOpeningEvent, new System.Windows.Controls.ToolTipEventHandler(this.OnKeyboardFocusedElementTooltipShown));
            
            #line default
            #line hidden
            
            #line 41 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateDestinationButton.MouseEnter += new System.Windows.Input.MouseEventHandler(this.OnIndicateButtonMouseEnter);
            
            #line default
            #line hidden
            
            #line 42 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateDestinationButton.MouseLeave += new System.Windows.Input.MouseEventHandler(this.OnIndicateButtonMouseLeave);
            
            #line default
            #line hidden
            
            #line 42 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefIndicateDestinationButton.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.OnIndicateButtonPreviewKeyDown);
            
            #line default
            #line hidden
            return;
            case 6:
            this.RefPasteToggleButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            return;
            case 7:
            this.RefSettingsToggleButton = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 46 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            this.RefSettingsToggleButton.AddHandler(System.Windows.Controls.ToolTipService.ToolTipOpeningEvent, new System.Windows.Controls.ToolTipEventHandler(this.OnKeyboardFocusedElementTooltipShown));
            
            #line default
            #line hidden
            return;
            case 8:
            this.RefSettingsPopup = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup)(target));
            return;
            case 9:
            this.RefSettingsPopupContent = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 10:
            this.RefPastePopup = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup)(target));
            return;
            case 11:
            this.RefPastePopupContent = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 12:
            this.RefIndicateDestinationWithMapperButton = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloIconButton)(target));
            return;
            case 13:
            this.RefClipboardHistoryPopup = ((UiPath.ClipboardAI.Themes.Apollo.Controls.ApolloPopup)(target));
            return;
            case 14:
            this.RefHistoryPopupContent = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 15:
            this.RefSelectDataSource = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.RefListView = ((System.Windows.Controls.ListView)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.13.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            if (connectionId == 17)
            {
            
            #line 94 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnHistoryEntryMouseClicked);
            
            #line default
            #line hidden
            
            #line 95 "..\..\..\..\Controls\Ribbon\DefaultStep\DefaultRibbonToolbarStepView.xaml"
            ((System.Windows.Controls.Button)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.OnHistoryEntryKeyDown);
            
            #line default
            #line hidden
            }
        }
    }
}

#pragma warning restore CS1591
