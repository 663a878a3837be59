/*
 * Declares how errors and yes-or-no questions reach the user, given an exception or a message with
 * details, optionally keyed to a message box.
 */
using System;

namespace UiPath.Agent
{
    public interface IDisplayMessage
    {
        void ShowError(Exception exception);

        void ShowError(Exception exception, string messageBoxKey);

        void ShowError(string message, string details);

        void ShowError(string message, string details, string messageBoxKey);

        bool ShowQuestion(string message, string messageBoxKey);
    }
}
