/*
 * Backs the agreement dialog. Accept and Reject both go through OnCompleted, which stores the
 * answer in AreTermsAndConditionsAccepted and then raises Completed, so the flag is already set
 * when listeners run.
 */
using System;
using System.Windows.Input;
using UiPath.Shared.Activities.Design;

namespace UiPath.CV.Activities.Design.ViewModels
{
    public class UserAgreementViewModel : BaseModel
    {
        public UserAgreementViewModel()
        {
            AcceptCommand = new Command(() => OnCompleted(true));
            RejectCommand = new Command(() => OnCompleted(false));
        }

        public ICommand AcceptCommand { get; }

        public ICommand RejectCommand { get; }

        public event EventHandler Completed;

        public string Title { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Stays false until one of the two commands runs.
        /// </summary>
        public bool AreTermsAndConditionsAccepted { get; private set; }

        private void OnCompleted(bool result)
        {
            AreTermsAndConditionsAccepted = result;
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
