/*
 * Turns a JSON text of argument definitions into a list and reports problems as a ValidationResult
 * instead of throwing. TryExtract returns early on empty input. Otherwise ParseJson parses the
 * text, and GetDefinitions requires the parsed token to be an array before converting it. A
 * failure at any stage yields the same invalid-JSON resource message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Packages.Metadata.Arguments
{
    public class ArgumentDefinitionsExtractor : IArgumentDefinitionsExtractor
    {
        public ValidationResult TryExtract(string input, out IEnumerable<ArgumentDefinition> definitions)
        {
            var validationResult = ValidationResult.Success;
            definitions = Enumerable.Empty<ArgumentDefinition>();
            // Empty input succeeds with the empty sequence set above, so callers get a non-null
            // sequence on this path.
            if (JsonHelper.IsEmptyToken(input))
            {
                return validationResult;
            }

            validationResult = ParseJson(input, out var token);
            if (!validationResult.IsValid)
            {
                return validationResult;
            }

            return GetDefinitions(token, out definitions);
        }

        private static ValidationResult ParseJson(string json, out JToken token)
        {
            try
            {
                token = JToken.Parse(json);
                return ValidationResult.Success;
            }
            catch
            {
                // Any parse exception, whatever its cause, becomes the one invalid-JSON message;
                // token is set to null because an out parameter must be assigned on every path.
                token = null;
                return ValidationResult.From(Resource.ArgumentMetadataInvalidJson);
            }
        }

        private static ValidationResult GetDefinitions(JToken token, out IEnumerable<ArgumentDefinition> definitions)
        {
            definitions = null;
            // A literal JSON null succeeds but leaves definitions null rather than empty, so
            // callers of TryExtract can receive null.
            if (token.Type == JTokenType.Null ||
                token.Type == JTokenType.Undefined)
            {
                return ValidationResult.Success;
            }

            // Objects, strings and numbers are rejected; only a JSON array goes on to conversion.
            if (!(token is JArray jArray))
            {
                return ValidationResult.From(Resource.ArgumentMetadataInvalidJson);
            }

            try
            {
                definitions = jArray.ToObject<List<ArgumentDefinition>>();
                return ValidationResult.Success;
            }
            catch
            {
                return ValidationResult.From(Resource.ArgumentMetadataInvalidJson);
            }
        }
    }
}
