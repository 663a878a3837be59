#pragma warning disable 1591

namespace UiPath.Form.Activities.Design {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// StartFormActivityDesigner
    /// </summary>
    public partial class StartFormActivityDesigner : System.Activities.Presentation.ActivityDesigner, System.Windows.Markup.IComponentConnector {
        
        
        #line 35 "..\..\..\Activities\StartFormActivityDesigner.xaml"
        internal System.Windows.Media.DrawingGroup DrawingLayer;
        
        #line default
        #line hidden
        
        
        #line 36 "..\..\..\Activities\StartFormActivityDesigner.xaml"
        internal System.Windows.Media.DrawingGroup Page_1;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\Activities\StartFormActivityDesigner.xaml"
        internal System.Windows.Media.DrawingGroup Form_Designer;
        
        #line default
        #line hidden
        
        
        #line 49 "..\..\..\Activities\StartFormActivityDesigner.xaml"
        internal System.Windows.Media.GeometryDrawing Shape;
        
        #line default
        #line hidden
        
        
        #line 110 "..\..\..\Activities\StartFormActivityDesigner.xaml"
        internal System.Windows.Media.GeometryDrawing Edit;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.6.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/UiPath.Form.Activities.Design;component/startformactivitydesigner.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Activities\StartFormActivityDesigner.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.6.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.DrawingLayer = ((System.Windows.Media.DrawingGroup)(target));
            return;
            case 2:
            this.Page_1 = ((System.Windows.Media.DrawingGroup)(target));
            return;
            case 3:
            this.Form_Designer = ((System.Windows.Media.DrawingGroup)(target));
            return;
            case 4:
            this.Shape = ((System.Windows.Media.GeometryDrawing)(target));
            return;
            case 5:
            this.Edit = ((System.Windows.Media.GeometryDrawing)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
