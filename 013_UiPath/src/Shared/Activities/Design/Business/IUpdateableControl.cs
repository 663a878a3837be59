using System.Windows.Controls;

namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>
    /// Declaring an object of this type causes the property grid to subscribe to
    /// <see cref="System.Windows.Input.CommandManager.RequerySuggested"/> and call the <see cref="Update"/> method.
    /// </summary>
    internal interface IUpdateableControl
    {
        /// <summary>
        /// Called again on each RequerySuggested, so it must be cheap and safe to repeat.
        /// </summary>
        void Update();
    }
}
