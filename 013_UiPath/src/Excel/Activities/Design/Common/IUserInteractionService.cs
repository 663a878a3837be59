/*
 * Asks the user a titled question and returns the answer as a bool.
 */
using System;

namespace UiPath.Excel.Activities.Design.Common
{
    internal interface IUserInteractionService
    {
        bool ShowQuestion(String message, String title);
    }
}
