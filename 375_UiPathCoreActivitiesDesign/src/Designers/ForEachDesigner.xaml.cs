namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the loop over a collection: the values and the body.</summary>
    public partial class ForEachDesigner
    {
        public ForEachDesigner()
        {
            InitializeComponent();
        }
    }
}
