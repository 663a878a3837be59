namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the check activities: the condition and the error message.</summary>
    public partial class CheckDesigner
    {
        public CheckDesigner()
        {
            InitializeComponent();
        }
    }
}
