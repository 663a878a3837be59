namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the commented-out block: the activities that do not run.</summary>
    public partial class CommentOutDesigner
    {
        public CommentOutDesigner()
        {
            InitializeComponent();
        }
    }
}
