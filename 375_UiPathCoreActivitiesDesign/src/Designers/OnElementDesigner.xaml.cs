namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the element appear and vanish containers: the activities to run.</summary>
    public partial class OnElementDesigner
    {
        public OnElementDesigner()
        {
            InitializeComponent();
        }
    }
}
