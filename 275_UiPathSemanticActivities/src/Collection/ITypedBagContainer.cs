using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Collection
{
    /// <summary>
    /// Represents a container of TypedBagEntry instances, parsable via key (string).
    /// </summary>
    internal interface ITypedBagContainer : IEnumerable<KeyValuePair<string, TypedBagEntry>> {
        /// <summary>
        /// Gets the value of the specified key, as converted to the specified generic type.
        /// </summary>
        /// <typeparam name="T">The generic type to access the value as.</typeparam>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        T Get<T>(string key, T defaultValue = default(T));

        /// <summary>
        /// Sets the specified key to the specified generic type.
        /// </summary>
        /// <typeparam name="T">The generic type to access the value as.</typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="replace">True to replace key's value, false to disable replacement.</param>
        ITypedBagContainer Set<T>(string key, T value, bool replace = true);

        /// <summary>
        /// Determines whether the specified key is contained in the current container.
        /// </summary>
        /// <param name="key"></param>
        bool Has(string key);

        /// <summary>
        /// Removes the specified key from the container, and converts
        /// the value to the specified generic type.
        /// </summary>
        /// <typeparam name="T">The generic type to access the value as.</typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        T Remove<T>(string key);

        /// <summary>
        /// Copies the content of the container to a specified destination container.
        /// </summary>
        /// <param name="container">The destination container to receive the contents of the current container.</param>
        void CopyTo(ITypedBagContainer container);

        /// <summary>
        /// Copies the content of the given container into the the current container.
        /// </summary>
        /// <param name="container">The source container copied into the current container.</param>
        void CopyFrom(ITypedBagContainer container);
    }
}
