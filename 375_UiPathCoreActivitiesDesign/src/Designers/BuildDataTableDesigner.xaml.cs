namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the build-data-table activity: the table it builds.</summary>
    public partial class BuildDataTableDesigner
    {
        public BuildDataTableDesigner()
        {
            InitializeComponent();
        }
    }
}
