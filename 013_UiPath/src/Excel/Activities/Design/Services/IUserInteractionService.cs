/*
 * Declares a question prompt with a bool answer, shown over an owner window handle.
 */
namespace UiPath.Excel.Activities.Design.Services
{
    internal interface IUserInteractionService
    {
        bool ShowQuestion(string message, string title, IntPtr owner);
    }
}
