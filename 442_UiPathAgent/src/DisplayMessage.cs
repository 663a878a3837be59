/*
 * Shows error and yes/no dialogs owned by one window. All overloads end in ShowMessageBox, which
 * builds a MessageBoxWindow with a MessageBoxViewModel and passes it to
 * SingleInstanceWindowManager.ShowSingle together with the optional messageBoxKey. The window's
 * Result is the value returned.
 */
using System;
using System.Windows;
using UiPath.Agent.Services;
using UiPath.Agent.ViewModels;
using UiPath.Agent.Views;

namespace UiPath.Agent
{
    class DisplayMessage : IDisplayMessage
    {
        private readonly Window _ownerWindow;

        public DisplayMessage(Window ownerWindow)
        {
            _ownerWindow = ownerWindow;
        }

        public void ShowError(Exception exception)
        {
            ShowError(exception, null);
        }


        public void ShowError(Exception exception, string messageBoxKey)
        {
           // The exception message is shown as the main text, and the full ToString output,
           // including the stack trace, goes in the details.
           ShowError(exception.Message, exception.ToString(), messageBoxKey);
        }

        public void ShowError(string message, string details)
        {
            ShowError(message, details, null);
        }

        public void ShowError(string message, string details, string messageBoxKey)
        {
            ShowMessageBox(_ownerWindow, message, details, Properties.Resources.AgentErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error, messageBoxKey);
        }

        public bool ShowQuestion(string message, string messageBoxKey)
        {
            // Only a Yes result counts as true. None, which is returned when the owner is not
            // loaded, reads as false.
            return ShowMessageBox(_ownerWindow, message, null, Properties.Resources.AgentTrayTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, messageBoxKey)
                == MessageBoxResult.Yes;
        }

        private static MessageBoxResult ShowMessageBox(Window owner, string message, string details, string title,
            MessageBoxButton buttons, MessageBoxImage image, string messageBoxKey = null)
        {
            // When the owner window is not loaded, no dialog is shown and None is returned.
            if (!owner.IsLoaded)
            {
                return MessageBoxResult.None;
            }
            return SingleInstanceWindowManager.ShowSingle(messageBoxKey,
                () => new MessageBoxWindow(owner, new MessageBoxViewModel(message, details, title, buttons, image)),
                (window, _) => window.Result);
        }

    }
}
