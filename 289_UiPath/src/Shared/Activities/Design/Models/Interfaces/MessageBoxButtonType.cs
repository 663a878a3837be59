/*
 * Classifies a message box button as a standard Yes, No or Cancel button, or as a custom one.
 */
namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    internal enum MessageBoxButtonType
    {
        Custom = 0,

        Yes = 1,

        No = 2,

        Cancel = 3
    }
}
