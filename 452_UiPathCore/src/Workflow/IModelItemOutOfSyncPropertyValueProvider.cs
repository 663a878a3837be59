namespace UiPath.Core.Workflow
{
    /// <summary>
    /// Defines an abstract way to retrieve property values when synchronization does not exist between the underlying ModelItems and the UI. 
    /// </summary>
    public interface IModelItemOutOfSyncPropertyValueProvider
    {
        /// <summary>
        /// Gets an out of sync property value for a certain property.
        /// </summary>
        /// <param name="propertyName">The name of the property for which the value is requested.</param>
        /// <returns>The <see cref="ModelItemOutOfSyncPropertyValue"/> for the property.</returns>
        ModelItemOutOfSyncPropertyValue GetOutOfSyncPropertyValue(string propertyName);
    }
}
