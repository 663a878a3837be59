namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the get-attribute activity: the attribute read.</summary>
    public partial class GetValueDesigner
    {
        public GetValueDesigner()
        {
            InitializeComponent();
        }
    }
}
