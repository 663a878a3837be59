/*
 * Keeps a plain-text PasswordText in sync with a string InArgument on the activity's model item
 * and toggles a boolean hidden flag. Edits to PasswordText are written back to the password
 * property, while a change to that property or a new model item reloads the text when the
 * argument's value can be read. The two property names come from the constructor, so the view
 * model works with whatever names the caller passes.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class ProtectSheetViewModel : ActivityViewModel
    {
        private string _passwordText;
        private readonly string _passwordPropertyName;
        private readonly string _isPasswordHiddenPropertyName;

        public ProtectSheetViewModel(string passwordPropertyName, string isPasswordHiddenPropertyName)
        {
            _passwordPropertyName = passwordPropertyName;
            _isPasswordHiddenPropertyName = isPasswordHiddenPropertyName;

            // The command always passes null for toSet, so it simply flips the hidden flag.
            TogglePasswordCommand = new Command(() => TogglePasswordMode());
        }

        public System.Windows.Input.ICommand TogglePasswordCommand { get; }

        public string PasswordText
        {
            get => _passwordText;
            set
            {
                if (SetIfChanged(value, ref _passwordText))
                {
                    ModelItem.SetIfChanged(_passwordPropertyName, value, Shared.Activities.Design.Extensions.SetInArgumentOptions.None);
                }
            }
        }

        protected override void ModelItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _passwordPropertyName)
            {
                TryUpdatePasswordText();
            }
        }

        protected override void OnModelItemChanged()
        {
            base.OnModelItemChanged();

            if (ModelItem == null)
            {
                return;
            }

            TryUpdatePasswordText();
        }

        /// <summary>
        /// When toSet is given, it is the desired hidden state, and a call already in that state
        /// does nothing; a flag that is missing or not a bool also ends the call.
        /// </summary>
        private void TogglePasswordMode(bool? toSet = null)
        {
            var isPasswordHiddenProperty = ModelItem.Properties[_isPasswordHiddenPropertyName];

            if (isPasswordHiddenProperty?.ComputedValue is not bool isPasswordHidden || isPasswordHidden == toSet)
            {
                return;
            }

            // Switching from shown to hidden first reloads PasswordText from the argument, and if
            // that value cannot be read the flag stays unchanged.
            if (!isPasswordHidden && !TryUpdatePasswordText())
            {
                return;
            }

            isPasswordHiddenProperty.SetValue(!isPasswordHidden);
        }

        private bool TryUpdatePasswordText()
        {
            // Returns false and leaves PasswordText as it is when TryGetInArgumentValue cannot
            // read a value; a missing model item, a missing property or a value that is not an
            // InArgument<string> passes null to it.
            if (!(ModelItem?.Properties[_passwordPropertyName]?.ComputedValue as InArgument<string>).TryGetInArgumentValue(out string passwordText))
            {
                return false;
            }

            PasswordText = passwordText;

            return true;
        }
    }
}
