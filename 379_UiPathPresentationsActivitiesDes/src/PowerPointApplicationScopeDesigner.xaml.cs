/*
 * Designer for a scope activity built on BaseBusinessCardActivityDesigner over
 * IPresentationQuickHandle. It overrides the base class's error-message hooks to return this
 * assembly's resource strings, each formatted with the rejected name. When the delegate-argument
 * name text box loses focus, it hands the text box and the current ModelItem to the base rename
 * routine.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using UiPath.Presentations.Activities.Design.Properties;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Presentations.Activities.Design
{
    [ExcludeFromCodeCoverage]
    public partial class PowerPointApplicationScopeDesigner : BaseBusinessCardActivityDesigner<IPresentationQuickHandle>
    {
        public PowerPointApplicationScopeDesigner()
        {
            InitializeComponent();
        }

        protected override string GetInvalidVariableNameErrorMessage(string newName)
            => string.Format(UiPath_Presentations_Activities_Design.InvalidVariableName, newName);

        protected override string GetDuplicateVariableNameInParentsErrorMessage(string newName)
            => string.Format(UiPath_Presentations_Activities_Design.DuplicateVariableNameInParents, newName);

        protected override string GetDuplicateVariableNameInChildrenErrorMessage(string newName)
            => string.Format(UiPath_Presentations_Activities_Design.DuplicateVariableNameInChildren, newName);

        /// <summary>
        /// A rename is attempted only when the text box loses focus, not on every keystroke.
        /// </summary>
        private void TextBoxDelegateInArgumentName_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TryRenameDelegateInArgumentHandler(TextBoxDelegateInArgumentName, ModelItem);
        }
    }
}
