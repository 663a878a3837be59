/*
 * Custom YamlDotNet node deserializer that builds ParameterModel values and declines every other
 * target type. A scalar becomes null, an ExpressionModel when it contains both [[ and ]], or
 * otherwise a StringLiteralModel. A mapping becomes an ActivityModel if it has an "activity" key
 * and an ObjectModel if not, and a sequence becomes a ParameterListParamModel. Nested values go
 * back through nestedObjectDeserializer, which calls this method again for each ParameterModel
 * child. Exceptions in any branch are added to DeserializationErrors instead of propagating.
 */
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using UiPath.LanguageModel.Workflow.Models;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Yaml
{
    internal sealed class LMYamlNodeDeserializer : INodeDeserializer
    {
        /// <summary>
        /// Set once by the constructor; when true, the scalar branch rewrites expressions that
        /// still contain [[...]] into a string.Format call.
        /// </summary>
        bool _translateInterpolated;
        /// <summary>
        /// Holds ex.ToString() for each caught exception; the generator reads it after the whole
        /// parse has finished.
        /// </summary>
        public ConcurrentBag<string> DeserializationErrors { get; set; } = new ConcurrentBag<string>();
        private static readonly string ExpressionStartToken = "[[";
        private static readonly string ExpressionEndToken = "]]";

        public LMYamlNodeDeserializer(bool supportInterpolatedExpressions)
        {
            _translateInterpolated = supportInterpolatedExpressions;
        }

        public bool Deserialize(IParser reader, Type expectedType, Func<IParser, Type, object> nestedObjectDeserializer, out object? value)
        {
            // The comparison is exact, so a request for a subclass such as ActivityModel is
            // declined here too; returning false lets the next node deserializer in the chain try.
            if (expectedType != typeof(ParameterModel))
            {
                value = null;
                return false;
            }

            if (reader.Current is Scalar scalar)
            {
                try
                {
                    // Reading the scalar through the string deserializer consumes the event; a
                    // null result becomes empty, and the text is trimmed, so "  [[x]] " becomes
                    // "[[x]]".
                    var transformed = ((string)nestedObjectDeserializer(reader, typeof(string)) ?? string.Empty).Trim();

                    // Only an unquoted null maps to null; a quoted "null" has a different style
                    // and falls through to a string literal.
                    if (scalar.Style == ScalarStyle.Plain && scalar.Value == "null")
                    {
                        value = null;
                        return true;
                    }
                    else if (transformed.Contains(ExpressionStartToken) && transformed.Contains(ExpressionEndToken))
                    {
                        // value ends with space + "]" (for example " ]"), but with "]" removed (when removing residual whitespaces after "]")
                        // so we need to add them back
                        // (see https://github.com/aaubry/YamlDotNet/blob/master/YamlDotNet/Core/Parser.cs#L1247)
                        if (!transformed.EndsWith(ExpressionEndToken) && transformed.EndsWith("]"))
                        {
                            transformed += "]";
                        }
                        // For example, "[[x + 1]]" gives an ExpressionModel whose Value is "x +
                        // 1".
                        var expr = ParseExpressionModel(transformed);
                        value = expr;

                        // When interpolation is enabled, text still holding [[...]] after unwrapping
                        // is turned into a string.Format call. For example "Hi [[name]]!" gives
                        // string.Format("Hi {0}!", name).
                        if (_translateInterpolated && expr.Value.Contains(ExpressionStartToken) && expr.Value.Contains(ExpressionEndToken))
                        {
                            // Split drops each [[...]] and keeps the static pieces, and Aggregate
                            // joins neighbouring pieces with numbered placeholders: "Hi [[a]] and
                            // [[b]]" gives "Hi ", " and ", "" and then "Hi {0} and {1}".
                            var staticPart = Regex.Split(expr.Value, @"\[\[.+?\]\]");
                            var index = 0;
                            var format = staticPart.Aggregate((lhs, rhs) => string.Join($"{{{index++}}}", lhs, rhs));
                            // The lookbehind and lookahead capture only the inner text of each
                            // [[...]], so the arguments "a, b" follow the same order as the
                            // placeholders.
                            var stringInterpolationmatches = Regex.Matches(expr.Value, @"(?<=\[\[)(.+?)(?=\]\])").Cast<Capture>().Select(match => match.Value);
                            var parameters = string.Join(", ", stringInterpolationmatches);
                            expr.Value = $"string.Format(\"{format}\", {parameters})";
                        }
                    }
                    else
                    {
                        // Text without both tokens is kept as a trimmed literal.
                        value = new StringLiteralModel() { Value = transformed };
                    }

                    return true;
                }
                catch(Exception ex)
                {
                    DeserializationErrors.Add(ex.ToString());
                }
            }

            if (reader.Current is MappingStart)
            {
                try
                {
                    // Reading the mapping as a dictionary of ParameterModel calls back into this
                    // method for every value, so nested values are already typed models here.
                    var entries = (IDictionary<string, ParameterModel>)nestedObjectDeserializer(reader, typeof(IDictionary<string, ParameterModel>));
                    if (entries != null && entries.ContainsKey("activity"))
                    {
                        var model = new ActivityModel();
                        // Each known key is copied into a typed property and removed from entries.
                        // Boolean fields accept any text bool.TryParse understands, such as "true"
                        // or "True", and fall back to false. A value that is not the expected
                        // model type fails the cast, and the exception is caught below.
                        ConfigureModelPropertyFromParam<StringLiteralModel>("activity", s => model.Type = s?.Value ?? "", entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("displayName", s => model.DisplayName = s?.Value ?? "", entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("thought", s => model.Thought = s?.Value ?? "", entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("currentActivity", s => model.CurrentActivity = bool.TryParse(s?.Value, out var v) ? v : false, entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("isDynamic", s => model.IsDynamic = bool.TryParse(s?.Value, out var v) ? v : false, entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("isConfigured", s => model.IsConfigured = bool.TryParse(s?.Value, out var v) ? v : false, entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("dynamicActivityDetails", s => model.DynamicActivityDetails = s?.Value, entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("uiPathActivityTypeId", s => model.UiPathActivityTypeId = s?.Value, entries);
                        ConfigureModelPropertyFromParam<StringLiteralModel>("configuration", s => model.Configuration = s?.Value, entries);
                        // params must be a mapping (ObjectModel). Keys other than these ten are
                        // not copied into the ActivityModel.
                        ConfigureModelPropertyFromParam<ObjectModel>("params", s => model.Params = s?.Properties ?? new Dictionary<string, ParameterModel>(), entries);
                        value = model;
                    }
                    else
                    { 
                        // A mapping with no "activity" key keeps all its entries as properties; a
                        // null result becomes an empty dictionary.
                        value = new ObjectModel() { Properties = entries ?? new Dictionary<string, ParameterModel>() };
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    DeserializationErrors.Add(ex.ToString());
                }
            }

            if (reader.Current is SequenceStart)
            {
                try
                {
                    // Each sequence item passes through this method again, so the list can mix
                    // scalars, mappings and nested lists.
                    var entries = (List<ParameterModel>)nestedObjectDeserializer(reader, typeof(List<ParameterModel>));
                    value = new ParameterListParamModel { Values = entries ?? new List<ParameterModel>() };
                    return true;
                }
                catch (Exception ex)
                {
                    DeserializationErrors.Add(ex.ToString());
                }
            }

            // Reached for any other event, or after an exception was caught in one of the branches
            // above.
            value = null;
            return false;
        }

        /// <summary>
        /// Checks the trailing type suffix first, so a value that both ends in " as T" and is
        /// wrapped in [[ ]] only has the suffix split off and keeps its brackets. The greedy first
        /// group splits at the last " as ": "a as b as C" gives Value "a as b" and __type "C".
        /// </summary>
        private static ExpressionModel ParseExpressionModel(string value)
        {
            var model = new ExpressionModel { Value = value };

            if (Regex.IsMatch(value, @"as [^\s]+$"))
            {
                var matches = Regex.Match(value, @"(.+) as (.+)");
                model.Value = matches.Groups[1].Value.Trim();
                model.__type = matches.Groups[2].Value.Trim();
            }
            else if (value.StartsWith(ExpressionStartToken) && value.EndsWith(ExpressionEndToken))
            {
                // Removes exactly the two bracket characters on each side.
                model.Value = value.Substring(2, value.Length - 4);
            }

            return model;
        }

        /// <summary>
        /// A missing key leaves the setter uncalled, so the property keeps its default. A null
        /// value reaches the setter as null. A value of another ParameterModel subclass throws
        /// InvalidCastException from the cast.
        /// </summary>
        private static void ConfigureModelPropertyFromParam<T>(string propertyName, Action<T?> setter, IDictionary<string, ParameterModel> parameters)
            where T : ParameterModel
        {
            if (parameters.TryGetValue(propertyName, out var activityParam))
            {
                setter((T)activityParam);
                parameters.Remove(propertyName);
            }
        }
    }

}
