/*
 * Shows a modal agreement dialog and reports whether the user accepted it. One view model, filled
 * with title and text in the constructor, is reused by every IsAccepted call. Each call builds a
 * new UserAgreementWindow around that view model.
 */
using System.Windows;
using UiPath.CV.Activities.Design.ViewModels;
using UiPath.CV.Activities.Design.Windows;

namespace UiPath.CV.Activities.Design.Services
{
    public class UserAgreementService : IUserAgreementService
    {
        private readonly UserAgreementViewModel _userAgreementViewModel;

        private readonly IWindowService _windowService;

        private readonly Window _ownerWindow;

        public UserAgreementService(string title, string text, Window ownerWindow = null)
        {
            _userAgreementViewModel = new UserAgreementViewModel
            {
                Title = title,
                Text = text
            };

            _windowService = new WindowService();
            _ownerWindow = ownerWindow;
        }

        public bool IsAccepted()
        {
            var dialog = new UserAgreementWindow(_userAgreementViewModel);
            if (_ownerWindow != null)
            {
                dialog.Owner = _ownerWindow;
            }
            else
            {
                _windowService.SetOwner(dialog);
            }

            dialog.ShowDialog();
            
            // Closing the dialog without either command leaves the flag as it was: false on the
            // first call, otherwise the previous answer.
            return _userAgreementViewModel.AreTermsAndConditionsAccepted;
        }
    }
}
