using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.SchemaMatching
{
    internal partial class TransformationsButton : UserControl
    {
        /// <summary>
        /// Code-behind that only loads the XAML-defined content and holds no logic.
        /// </summary>
        public TransformationsButton()
        {
            InitializeComponent();
        }
    }
}
