/*
 * Turns a JSON object of argument values into name/value pairs and returns a ValidationResult
 * rather than throwing. Empty input succeeds with an empty list. Otherwise the text is parsed and
 * each property of the top-level object becomes an ArgumentValue. Any parse or conversion failure
 * yields the invalid-JSON message.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentValuesExtractor : IArgumentValuesExtractor
    {
        public ValidationResult TryExtract(string json, out IEnumerable<ArgumentValue> values)
        {
            var validationResult = ValidationResult.Success;
            values = new List<ArgumentValue>();

            if (JsonHelper.IsEmptyToken(json))
            {
                return validationResult;
            }

            validationResult = ParseJson(json, out var token);
            if (!validationResult.IsValid)
            {
                return validationResult;
            }

            return GetValues(token, out values);
        }

        private static ValidationResult ParseJson(string json, out JToken token)
        {
            token = null;
            try
            {
                token = JToken.Parse(json);
                return ValidationResult.Success;
            }
            catch
            {
                return ValidationResult.From(Resource.ArgumentMetadataInvalidJson);
            }
        }

        private static ValidationResult GetValues(JToken token, out IEnumerable<ArgumentValue> values)
        {
            values = null;
            try
            {
                // A top-level array or scalar fails this conversion and lands in the catch; if the
                // conversion yields null, the ?? supplies an empty dictionary and the result has
                // zero values. Property values keep the types Newtonsoft picks, so {"n":5} gives a
                // long, not an int.
                var dictionary = token?.ToObject<Dictionary<string, object>>() ?? new Dictionary<string, object>();
                values = dictionary.Select(x => new ArgumentValue { Name = x.Key, Value = x.Value }).ToArray();
                return ValidationResult.Success;
            }
            catch
            {
                return ValidationResult.From(Resource.ArgumentMetadataInvalidJson);
            }
        }
    }
}
