namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the anchor container: the anchor to find, then the action on the element next to it.</summary>
    public partial class AnchoreBaseDesigner
    {
        public AnchoreBaseDesigner()
        {
            InitializeComponent();
        }
    }
}
