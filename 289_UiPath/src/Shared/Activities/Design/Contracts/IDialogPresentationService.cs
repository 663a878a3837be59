/*
 * Abstracts showing a WPF Window modally, with a nullable bool result like Window.ShowDialog.
 */
using System.Windows;

namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IDialogPresentationService
    {
        bool? ShowDialog(Window window);
    }
}
