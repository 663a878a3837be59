namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the wait-for-attribute activity: the attribute and the value waited for.</summary>
    public partial class WaitAttributeDesigner
    {
        public WaitAttributeDesigner()
        {
            InitializeComponent();
        }
    }
}
