namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the image appear and vanish containers: the activities to run.</summary>
    public partial class OnImageDesigner
    {
        public OnImageDesigner()
        {
            InitializeComponent();
        }
    }
}
