namespace UiPath.Core.Activities.Design
{
    /// <summary>Designer of the input dialog: its title and label.</summary>
    public partial class InputDesigner
    {
        public InputDesigner()
        {
            InitializeComponent();
        }
    }
}
