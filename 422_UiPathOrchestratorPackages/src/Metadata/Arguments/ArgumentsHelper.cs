/*
 * Wraps the argument extractors, serializer and validator, passing each ValidationResult they
 * return to ThrowBadRequestIfInvalid with its own error code and message key. Definition
 * extraction reads the Input or Output JSON of a metadata object, and value extraction parses a
 * JSON object of values. MergeValues combines two value lists, and the first list wins on a name
 * clash.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions.Validation;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentsHelper : IArgumentsHelper
    {
        private readonly IArgumentDefinitionsExtractor _argumentDefinitionsExtractor;
        private readonly IArgumentValuesExtractor _argumentValuesExtractor;
        private readonly IArgumentValuesSerializer _argumentValuesSerializer;
        private readonly IArgumentsValidator _argumentsValidator;

        public ArgumentsHelper(IArgumentDefinitionsExtractor argumentDefinitionsExtractor, IArgumentValuesExtractor argumentValuesExtractor, IArgumentValuesSerializer argumentValuesSerializer, IArgumentsValidator argumentsValidator)
        {
            _argumentDefinitionsExtractor = argumentDefinitionsExtractor;
            _argumentValuesExtractor = argumentValuesExtractor;
            _argumentValuesSerializer = argumentValuesSerializer;
            _argumentsValidator = argumentsValidator;
        }

        public IEnumerable<ArgumentDefinition> ExtractInputDefinitions(Metadata.ArgumentMetadata metadata)
        {
            return ExtractDefinitions(metadata?.Input);
        }

        public IEnumerable<ArgumentDefinition> ExtractOutputDefinitions(Metadata.ArgumentMetadata metadata)
        {
            return ExtractDefinitions(metadata?.Output);
        }

        public IEnumerable<ArgumentValue> ExtractValues(string input)
        {
            _argumentValuesExtractor
                .TryExtract(input, out var values)
                .ThrowBadRequestIfInvalid(ErrorCode.UnableToExtractValuesFromJson, (LocalizableMessage)"ArgumentValueExtractError");
            return values;
        }

        public string SerializeValues(IEnumerable<ArgumentValue> values)
        {
            return _argumentValuesSerializer.Serialize(values);
        }

        public void ValidateValues(IEnumerable<ArgumentDefinition> definitions, IEnumerable<ArgumentValue> values, ArgumentValidationModes mode)
        {
            // The mode flags decide whether type checks, required-value checks or both run; with
            // ArgumentsValidator, type checking can replace a value's Value with a converted
            // object, so the values passed in may change.
            _argumentsValidator
                .Validate(definitions, values, mode)
                .ThrowBadRequestIfInvalid(ErrorCode.UnableToValidateArguments, (LocalizableMessage)"ArgumentValidationError");
        }

        public IEnumerable<ArgumentValue> MergeValues(IEnumerable<ArgumentValue> values1, IEnumerable<ArgumentValue> values2)
        {
            // Tags each item with its source list, groups by name and keeps the item with the
            // lowest tag, so names in values1 win: values1 a=1 with values2 a=2, b=3 gives a=1,
            // b=3. The result is lazy, and both inputs must be non-null because Select throws on a
            // null source.
            return values1.Select(x => new { Order = 1, Item = x })
               .Union(values2.Select(x => new { Order = 2, Item = x }))
               .GroupBy(x => x.Item.Name)
               .Select(group => group.OrderBy(x => x.Order).First().Item);
        }

        private IEnumerable<ArgumentDefinition> ExtractDefinitions(string input)
        {
            _argumentDefinitionsExtractor
                .TryExtract(input, out var definitions)
                .ThrowBadRequestIfInvalid(ErrorCode.UnableToExtractDefinitionsFromJson, (LocalizableMessage)"ArgumentDefinitionExtractError");
            // With ArgumentDefinitionsExtractor this can be empty, or null when the JSON is the
            // literal null.
            return definitions;
        }
    }
}
