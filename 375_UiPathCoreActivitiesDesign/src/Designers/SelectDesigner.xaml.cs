namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the select-item activity: the item to select.</summary>
    public partial class SelectDesigner
    {
        public SelectDesigner()
        {
            InitializeComponent();
        }
    }
}
