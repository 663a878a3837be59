using System.Collections.Generic;

using UiPath.Orchestrator.Core.Validation;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    /// <summary>
    /// Represents an interface to extract a collection of <see cref="ArgumentDefinition" /> from serialized string.
    /// </summary>
    public interface IArgumentDefinitionsExtractor
    {
        /// <summary>
        /// Given an input serialized <see cref="ArgumentDefinition" />
        /// it will return the <see cref="ValidationResult" /> if the process was completed successfully.
        /// </summary>
        /// <param name="input">The serialized input.</param>
        /// <param name="definitions">The collection one or many <see cref="ArgumentDefinition" />.</param>
        ValidationResult TryExtract(string input, out IEnumerable<ArgumentDefinition> definitions);
    }
}
