/*
 * Backs a modal sign-in prompt with two outcomes. Window must be assigned an object that also
 * implements IDialogWindow before ShowDialog or either command runs. ShowDialog returns true only
 * when the connect command set the dialog result. Plain closing leaves the result null, which
 * becomes false.
 */
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class SignInWithGoogleWindowViewModel : BaseViewModel, IModalWindowViewModel
    {
        public SignInWithGoogleWindowViewModel()
        {
            CloseCommand = new Command(Close);
            ConnectToGoogleCommand = new Command(ConnectToGoogle);
        }

        public ICommand CloseCommand { get; }
        public ICommand ConnectToGoogleCommand { get; }

        public IWindow Window { get; set; }

        public bool ShowDialog()
        {
            return ((IDialogWindow)Window).ShowDialog().GetValueOrDefault();
        }

        public void Close()
        {
            Window.Close();
        }

        /// <summary>
        /// Sets DialogResult to true before closing, so the pending ShowDialog call reports the
        /// connect choice.
        /// </summary>
        private void ConnectToGoogle()
        {
            ((IDialogWindow)Window).DialogResult = true;
            Window.Close();
        }
    }
}
