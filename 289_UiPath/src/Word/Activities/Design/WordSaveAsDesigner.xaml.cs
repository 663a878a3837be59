/*
 * Loads the designer layout, then has LocalizedComboBox.SetDescriptions attach WordSaveAsType
 * descriptions to the SaveAsType control.
 */
using UiPath.Word.Activities.Design.Common;

namespace UiPath.Word.Activities.Design
{
    public partial class WordSaveAsDesigner
    {
        public WordSaveAsDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<WordSaveAsType>(SaveAsType);
        }
    }
}
