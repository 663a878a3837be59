using System.Windows;

namespace UiPath.Shared.Activities.Design.Contracts
{
    /// <summary>
    /// <para>
    /// Abstraction over activity service.
    /// </para>
    /// <para>
    /// We need it when the activity hosts a WPF window,
    /// because WPF will throw exceptions if the owner of the window is not set with respect to the context of a window owner
    /// </para>
    /// </summary>
    internal interface IDialogPresentationService
    {
        /// <summary>
        /// <para>
        /// Show dialog based on the underlying context in the Studio Workflow Designer
        /// </para>
        /// <para>
        /// The case when the context is Project Home (No Active Projects) is not covered by this method
        /// </para>
        /// </summary>
        /// <param name="window">Show given dialog with specified owner</param>
        bool? ShowDialog(Window window);
    }
}
