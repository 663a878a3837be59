namespace UiPath.Core.Activities.Design
{
    /// A control to display/edit data
    public partial class FindStringDesigner
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public FindStringDesigner()
        {
            // Must run first, since XAML-named elements are unset before it.
            InitializeComponent();
        }
    }
}
