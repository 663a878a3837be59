/*
 * Abstraction over window handling for the designer. It covers showing or hiding the process's
 * main window, message and question boxes, and reading or changing a WPF window's owner, area,
 * z-order, state and DPI through its native handle. UserAgreementService uses the WindowService
 * implementation.
 */
using System.Drawing;
using System.Windows;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace UiPath.CV.Activities.Design.Services
{
    public interface IWindowService
    {
        void HideMainWindow();

        void ShowMainWindow();

        void SetOwner(Window window);

        Point GetCursorPosition();

        void ShowInfo(string message);

        void ShowWarning(string message);

        void ShowError(string message);

        void ShowErrorEx(string message);

        /// <summary>
        /// In WindowService both question methods give true for Yes, false for No, and null for any
        /// other result.
        /// </summary>
        bool? ShowQuestionEx(string message, bool useYesNoCancel);

        bool? ShowQuestion(string message, bool useYesNoCancel);

        Rectangle? GetOwnerWindowArea(Window window);

        Rectangle? GetWindowArea(Window window);

        bool CenterWindowToOwner(Window window);

        bool SetWindowPositionWithRedraw(Window window, Point location);

        bool SetWindowArea(Window window, Point location, Size? windowSize);

        void SetTop(Window window);

        void SetTopMost(Window window);

        void SetBottom(Window window);

        bool BringToForeground(Window window);

        bool IsInForeground(Window window);

        bool HasHandle(Window window);

        void Maximize(Window window);

        void Minimize(Window window);

        void Restore(Window window);

        bool IsMaximized(Window window);

        double GetDpiForWindow(Window window);
    }
}
