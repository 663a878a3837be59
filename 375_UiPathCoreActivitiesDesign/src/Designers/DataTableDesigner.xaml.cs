namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the data table activities: the table they work on.</summary>
    public partial class DataTableDesigner
    {
        public DataTableDesigner()
        {
            InitializeComponent();
        }
    }
}
