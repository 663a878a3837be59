namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the loop over a data table's rows: the table and the body.</summary>
    public partial class ForEachRowDesigner
    {
        public ForEachRowDesigner()
        {
            InitializeComponent();
        }
    }
}
