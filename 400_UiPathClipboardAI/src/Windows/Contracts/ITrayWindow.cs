/*
 * Tray window with Show, Hide and Close methods.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Windows.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ITrayWindow
    {
        void Show();

        void Hide();

        void Close();
    }
}
