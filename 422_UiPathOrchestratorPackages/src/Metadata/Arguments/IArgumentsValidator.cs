/*
 * Checks argument values against argument definitions under a given validation mode, returning a
 * ValidationResult.
 */
using System.Collections.Generic;

using UiPath.Orchestrator.Core.Validation;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public interface IArgumentsValidator
    {
        ValidationResult Validate(IEnumerable<ArgumentDefinition> definitions, IEnumerable<ArgumentValue> values, ArgumentValidationModes mode);
    }
}
