using System.Collections.Generic;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    /// <summary>
    /// Represents an interface to serialize a list of <see cref="ArgumentDefinition" />.
    /// </summary>
    public interface IArgumentDefinitionsSerializer
    {
        /// <summary>
        /// Given a list of <see cref="ArgumentDefinition" />s it will serialize it return the serialized string.
        /// </summary>
        /// <param name="definitions">A collection of <see cref="ArgumentDefinition" />s</param>
        /// <returns>the serialized string</returns>
        string Serialize(IEnumerable<ArgumentDefinition> definitions);
    }
}
