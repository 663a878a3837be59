using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Design.Controls
{
    /// <summary>
    /// Marker interface to indicate that the control could be associated to the <see cref="ModelItem"/>
    /// Implement the interface if you need to access <see cref="ModelItem"/> in <see cref="System.Windows.Controls.Control"/> or <see cref="System.Windows.DependencyObject"/>
    /// </summary>
    internal interface IModelItemOwner
    {
        /// <summary>
        /// Get the current ModelItem
        /// </summary>
        ModelItem ModelItem { get; }
    }
}
