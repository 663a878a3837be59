using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.IntelligentOCR.Activities.Design.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.Utils
{
    /// <summary>
    /// Contains logic to retrieve and set the file path depending on file path and file data properties set.
    /// </summary>
    /// <remarks>
    /// Showing prompts to the user is one of its functions.
    /// </remarks>
    internal class ActivityFileDataHelper
    {
        private readonly IDialogService _dialog;
        private readonly ModelProperty _learningPathProperty;
        private readonly ModelProperty _learningDataProperty;
        private readonly FileFilter _fileFilter;
        /// <summary>
        /// The two properties are an alternative pair. A learning file path and learning data both
        /// feed GetKeywordFilePath, and data takes precedence over path.
        /// </summary>
        internal ActivityFileDataHelper(IDialogService dialog, ModelProperty filePathProperty, ModelProperty fileDataProperty, FileFilter fileFilter)
        {
            _dialog = dialog;
            _learningPathProperty = filePathProperty;
            _learningDataProperty = fileDataProperty;
            _fileFilter = fileFilter;
        }

        /// <summary>
        /// Sets the keyword file path depending on which property is set.
        /// Shows a file dialog to select the keyword file based on the user decision.
        /// Path is set in <see cref="_learningPathProperty"/> when neither it nor <see cref="_learningDataProperty"/> is set.
        /// </summary>
        /// <returns>The selected keyword file path</returns>
        internal string GetKeywordFilePath()
        {
            (string pathValue, bool pathIsBound) = GetStringArgument(_learningPathProperty);
            // Data counts as set when it holds a non-empty literal or is bound to an expression.
            bool dataIsSet = IsStringArgumentSet(_learningDataProperty);
            // When data is set, the path is ignored and null is returned unless the user picks a
            // file.
            string learningPath = dataIsSet ? null : pathValue;
            // Prompting to fill the path happens only when nothing is bound, no data is set and
            // the path is blank or whitespace.
            bool shouldPrompt = !pathIsBound && !dataIsSet && string.IsNullOrWhiteSpace(learningPath);
            // At most one of the three questions applies. A file dialog opens only when the user
            // answers yes, and a cancelled dialog keeps the earlier learningPath.
            if (((shouldPrompt && PromptEmptyAndAutoComplete()) || (pathIsBound && !dataIsSet && PromptLearningPathIsVariableBound()) || (dataIsSet && PromptLearningDataIsSet())) && TrySelectPathManually(out string selectedPath))
            {
                learningPath = selectedPath;
                // The picked path is written back only in the empty case. A bound path or set data
                // is never overwritten, and the selection is used for this call only.
                if (shouldPrompt)
                {
                    // only update this if LearningData is not set and empty
                    SetStringArgument(_learningPathProperty, learningPath);
                }
            }
            // May be null, empty, or a literal path. For a bound path it is whatever value
            // GetStringArgument reports for it.
            return learningPath;
        }
        private bool TrySelectPathManually(out string path)
        {
            // Returns false when the dialog gives no path. The file filter given to the
            // constructor limits the choice.
            return _dialog.TryGetFilePath(out path, new FileDialogOptions() { Filter = _fileFilter });
        }
        private bool PromptEmptyAndAutoComplete()
        {
            return ShowAlternative(string.Format(UiPath_IntelligentOCR_Activities_Design.KeywordEditorWindow_LearningFilePathNotSet, _learningPathProperty.Name));
        }
        private bool PromptLearningPathIsVariableBound()
        {
            return ShowAlternative(string.Format(UiPath_IntelligentOCR_Activities_Design.KeywordEditorWindow_BoundVariableQuestion, _learningPathProperty.Name));
        }
        private bool PromptLearningDataIsSet()
        {
            return ShowAlternative(string.Format(UiPath_IntelligentOCR_Activities_Design.KeywordEditorWindow_ManualEditQuestionWhenLearningDataIsSet, _learningDataProperty.Name));
        }
        private bool ShowAlternative(string message)
        {
            // Returns true only for a yes answer, and that answer gates the file dialog.
            return _dialog.ShowYesNo(UiPath_IntelligentOCR_Activities_Design.Warning, message, () => { });
        }
        private bool IsStringArgumentSet(ModelProperty property)
        {
            (string value, bool bound) = GetStringArgument(property);
            // A bound argument counts as set even when its literal value is empty.
            return !string.IsNullOrEmpty(value) || bound;
        }
        private (string value, bool bound) GetStringArgument(ModelProperty property)
        {
            // A property that is not an InArgument<string> is passed on as null.
            return ParameterParsing.GetStringArgumentValue(property.ComputedValue as InArgument<string>);
        }
        private void SetStringArgument(ModelProperty property, string value)
        {
            // Replaces any existing argument, expression included, with a literal.
            property.SetValue(new InArgument<string>(value));
        }
    }
}
