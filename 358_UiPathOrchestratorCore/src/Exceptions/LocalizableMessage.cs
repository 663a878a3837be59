using System;
using System.Globalization;
using UiPath.Orchestrator.Resources.Util;

namespace UiPath.Orchestrator.Core.Exceptions
{
    /// <summary>
    /// Holds a resource key plus optional format arguments and translates them only when a culture
    /// is supplied, so one instance can render in any language.
    /// </summary>
    [Serializable]
    public sealed class LocalizableMessage
    {
        /// <summary>
        /// Null when built from a plain string or the implicit conversion; Create with no arguments
        /// yields an empty array instead.
        /// </summary>
        private readonly object[] _parameters;

        private LocalizableMessage(string resource, object[] parameters)
        {
            Resource = resource;
            _parameters = parameters;
        }

        public LocalizableMessage(string resource)
            : this(resource, null)
        {
        }

        public string Resource { get; }

        /// <summary>
        /// <para>Provides an implicit conversion from the source string to LocalizableMessage.</para>
        /// <para>You can also specify parameters like this:</para>
        /// <para>LocalizableMessage message = LocalizableMessage.Create("ResourceKey", argument1, argument2);</para>
        /// </summary>
        /// <param name="input">The source string</param>
        /// <returns>A LocalizableMessage object without parameters specified</returns>
        public static implicit operator LocalizableMessage(string input) => ToLocalizableMessage(input);

        /// <summary>
        /// Converts a given string to a LocalizableMessage object.
        /// </summary>
        /// <param name="input">The source string</param>
        /// <returns>A LocalizableMessage object without parameters specified</returns>
        public static LocalizableMessage ToLocalizableMessage(string input) => new LocalizableMessage(input, null);

        public static LocalizableMessage Create(string resource, params object[] parameters) => new LocalizableMessage(resource, parameters);

        /// <summary>
        /// Returns whatever the translator yields for this culture; LocalizedException treats a
        /// null or empty result as a missing translation.
        /// </summary>
        public string ToString(CultureInfo cultureInfo) => Translator.TranslateToCulture(cultureInfo, Resource, _parameters);
    }
}
