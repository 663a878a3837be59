#pragma warning disable 1591

namespace UiPath.Core.Activities.Design {
    
    
    /// <summary>
    /// ImagePopup
    /// </summary>
    public partial class ImagePopup : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        #line 9 ".\..\Windows\ImagePopup.xaml"
        internal UiPath.Core.Activities.Design.ImagePopup ImagePopupWnd;
        
        #line default
        #line hidden
        
        #line 11 ".\..\Windows\ImagePopup.xaml"
        internal System.Windows.Controls.Image informativeImage;
        
        #line default
        #line hidden
        
        #line 20 ".\..\Windows\ImagePopup.xaml"
        internal System.Windows.Shapes.Rectangle NodePosition;
        
        #line default
        #line hidden
        
        #line 24 ".\..\Windows\ImagePopup.xaml"
        internal System.Windows.Shapes.Rectangle ClippingRegionRectangle;
        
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
            System.Uri resourceLocater = new System.Uri("/UiPath.Core.Activities.Design;component/windows/imagepopup.xaml", System.UriKind.Relative);
            
            #line 1 ".\..\Windows\ImagePopup.xaml"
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
            
            #line 8 ".\..\Windows\ImagePopup.xaml"
            this.ImagePopupWnd = ((UiPath.Core.Activities.Design.ImagePopup)(target));
            
            #line default
            #line hidden
            
            #line 9 ".\..\Windows\ImagePopup.xaml"
            this.ImagePopupWnd.SourceInitialized += new System.EventHandler(this.ImagePopupWnd_SourceInitialized);
            
            #line default
            #line hidden
            
            #line 9 ".\..\Windows\ImagePopup.xaml"
            this.ImagePopupWnd.Deactivated += new System.EventHandler(this.ImagePopupWnd_Deactivated);
            
            #line default
            #line hidden
            
            #line 9 ".\..\Windows\ImagePopup.xaml"
            this.ImagePopupWnd.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.ImagePopupWnd_MouseDown);
            
            #line default
            #line hidden
            
            #line 9 ".\..\Windows\ImagePopup.xaml"
            this.ImagePopupWnd.KeyDown += new System.Windows.Input.KeyEventHandler(this.ImagePopupWnd_KeyDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.informativeImage = ((System.Windows.Controls.Image)(target));
            return;
            case 3:
            this.NodePosition = ((System.Windows.Shapes.Rectangle)(target));
            return;
            case 4:
            this.ClippingRegionRectangle = ((System.Windows.Shapes.Rectangle)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
