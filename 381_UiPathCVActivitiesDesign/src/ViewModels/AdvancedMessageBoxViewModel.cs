/*
 * View model for the custom error box. It carries message and title, and OkCommand sets Result to
 * true before raising Completed, so listeners read the new value.
 */
using System;
using System.Windows.Input;
using UiPath.Shared.Activities.Design;

namespace UiPath.CV.Activities.Design.ViewModels
{
    public class AdvancedMessageBoxViewModel : BaseModel
    {
        public AdvancedMessageBoxViewModel()
        {
            OkCommand = new Command(() => OnCompleted(true));
        }

        public string Message { get; set; }

        public string MessageTitle { get; set; }

        public ICommand OkCommand { get; }
        
        public bool Result { get; private set; }
        
        public event EventHandler Completed;

        private void OnCompleted(bool result)
        {
            Result = result;
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
