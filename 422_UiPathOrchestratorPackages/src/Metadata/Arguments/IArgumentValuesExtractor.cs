/*
 * Turns a serialized string into argument values, returning a ValidationResult for the extraction.
 */
using System.Collections.Generic;

using UiPath.Orchestrator.Core.Validation;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public interface IArgumentValuesExtractor
    {
        ValidationResult TryExtract(string json, out IEnumerable<ArgumentValue> values);
    }
}
