/*
 * Helpers used when serializing workflows. ParseProcessName reads the process name from a
 * project.json file. HasTriggerActivity decides whether a built workflow starts with a trigger,
 * checking the first activity's type and the property names of both the workflow and that
 * activity. ConvertToParamModelAsync turns an argument or expression property into an
 * ExpressionModel or a StringLiteralModel, and passes Visual Basic expressions to the code
 * converter along with the context. GetClosedGenericTypeName formats a type as readable generic
 * text, and the other helpers reuse it.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.VisualBasic.Activities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.LanguageModel.Workflow.Conversion;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Utils
{
    internal static class SerializerUtils
    {
        /// <summary>
        /// Matched exactly and case-sensitively against workflow argument names and the first
        /// activity's public property names.
        /// </summary>
        public static readonly List<string> TriggerSpecificProps = 
            [
                "UiPathEventConnector", "UiPathEvent",
                "UiPathEventObjectType", "UiPathEventObjectId",
                "UiPathAdditionalEventData", "UiPathEventData"
            ];

        /// <summary>
        /// These core triggers carry none of the event properties, so they are recognised by the
        /// full name of the first activity's runtime type.
        /// </summary>
        public static readonly List<string> CoreTriggerTypeNames =
            ["UiPath.Core.Activities.TimeTrigger", "UiPath.Core.Activities.ManualTrigger"];

        /// <summary>
        /// Parses the project JSON content to find the "name" field
        /// </summary>
        /// <param name="projectJsonPath">project.json file path</param>
        /// <returns>The automation name based on the project.json</returns>
        /// <exception cref="InvalidOperationException">Exception if failed to parse the project JSON</exception>
        public static string ParseProcessName(string projectJsonPath)
        {
            if (projectJsonPath == null)
            {
                throw new InvalidOperationException("Failed to parse the process name due to missing JSON path.");
            }

            // We need to do this as a first JSON validation step, as when Newtonsoft parses it it's very lenient
            // so it doesn't detect invalid JSON.
            try
            {
                // The parsed token is discarded, because this parse only validates the file. Any
                // read or parse failure is rethrown as InvalidOperationException, and the file is
                // read again below.
                JToken.Parse(File.ReadAllText(projectJsonPath));
            }
            catch (System.Exception)
            {
                throw new InvalidOperationException($"Failed to parse the process name due to invalid JSON.");
            }

            var definition = new { Name = string.Empty };

            var fromJson = JsonConvert.DeserializeAnonymousType(File.ReadAllText(projectJsonPath), definition);

            // A file whose whole content is the JSON literal null passes validation but
            // deserializes to null, so the method returns null.
            if (fromJson == null)
            {
                return null;
            }

            return fromJson.Name;
        }
        
        public static bool HasTriggerActivity(ActivityBuilder activityBuilder)
        {
            // workflow only has one child activity, always a sequence.
            // always a sequence because serializer creates the sequence by itself without any properties.
            var children = ((Sequence)activityBuilder.Implementation).Activities;
            // The cast throws if Implementation is not a Sequence, and First throws if the
            // sequence has no activities.
            var firstActivity = children.First();
                
            if (CoreTriggerTypeNames.Contains(firstActivity.GetType().FullName ?? ""))
            {
                // event triggers like mail connector, process mining will definitely have these props.
                // the other core triggers cannot be detected other way but we know the type of the activity.
                return true;
            }

            // Workflow arguments named after event properties, for example UiPathEvent, mark the
            // workflow as triggered even when the first activity is not a core trigger.
            if (activityBuilder.Properties.Select(arg => arg.Name)
                .ToImmutableHashSet().Intersect(TriggerSpecificProps).Any())
            {
                return true;
            }

            // Last check: the first activity's type exposes a public property with one of the
            // event property names.
            return firstActivity
                .GetType()
                .GetProperties()
                .Select(x => x.Name)
                .ToImmutableHashSet().Intersect(TriggerSpecificProps).Any();
        }
        
        public static async Task<KeyValuePair<string, IValueParameterModel>> ConvertToParamModelAsync(Type propType,
            string propName, object propValue, LMYamlSerializerContext context,
            ICodeConverterService codeConvertor = null)
        {
            // Precondition: the property type must be an expression or wrap one, otherwise the
            // call throws ArgumentException.
            if (!WorkflowUtils.IsOrWrapsExpression(propType))
            {
                throw new ArgumentException($"{propType} type is not or doesn't contain an expression.");
            }

            ActivityWithResult argumentValueWrapper;
            
            // For argument types, the wrapped value is read from the argument's Expression
            // property. Any other type is expected to already be an ActivityWithResult.
            if (propType.IsAssignableTo(typeof(Argument)))
            {
                var arg = propType.GetProperty(returnType: typeof(ActivityWithResult), name: "Expression")
                    .GetValue(propValue);
                
                argumentValueWrapper = (ActivityWithResult)arg;
            }
            else
            {
                argumentValueWrapper = (ActivityWithResult)propValue;
            }

            if (argumentValueWrapper is ITextExpression expressionModel)
            {
                var expressionType = expressionModel.GetType();
                // Builds the closed VisualBasicReference and VisualBasicValue types from the
                // expression's first generic argument. This assumes the expression type is
                // generic.
                var visualBasicReanType =
                    typeof(VisualBasicReference<>).MakeGenericType(expressionType.GenericTypeArguments[0]);
                var visualBasicValueType =
                    typeof(VisualBasicValue<>).MakeGenericType(expressionType.GenericTypeArguments[0]);

                string expressionStr = expressionModel.ExpressionText;

                var paramModel = new ExpressionModel()
                {
                    Value = expressionStr
                };

                if (codeConvertor != null)
                {
                    // Only Visual Basic values and references are queued, and only when a
                    // converter is given. Other expressions keep their text unchanged.
                    if (expressionType == visualBasicValueType || expressionType == visualBasicReanType)
                    {
                        codeConvertor.QueueForVbToCSharpConversion(expressionModel,
                            paramModel, context);
                    }
                }

                return new(propName, paramModel);
            }
            else if (argumentValueWrapper is not null)
            {
                // Non-text wrappers such as a literal have their Value read by reflection, so a
                // Literal of int holding 5 gives "5". A null value gives an empty string.
                string valueStr = argumentValueWrapper.GetType().GetProperty(name: "Value")
                    .GetValue(argumentValueWrapper)?.ToString();
                var paramModel = new StringLiteralModel() { Value = valueStr ?? string.Empty };

                return new(propName, paramModel);
            }

            // A null wrapper, for example an argument with no expression, gives an empty
            // expression model.
            return new(propName, new ExpressionModel() { Value = string.Empty });
        }

        public static string GetClosedGenericTypeName(this Type type, bool split = false)
        {
            if (!type.IsGenericType)
            {
                if (!split)
                {
                    return type.FullName ?? string.Empty;
                }
                else
                {
                    return type.Name;
                }
            }

            var definitionName = split ? type.GetGenericTypeDefinition().Name : type.GetGenericTypeDefinition().FullName;
            // Removes the arity suffix, so "List`1" becomes "List".
            var plainNameEndIndex = definitionName.IndexOf("`");
            var plainTypeName = plainNameEndIndex == -1 ? definitionName : definitionName.Substring(0, plainNameEndIndex);
            var closedGenericParams = type.GetGenericArguments().Select(genericArg => GetClosedGenericTypeName(genericArg, split)).ToList();
            if (split)
            {
                // Split mode breaks names before each capital letter except the first. InArgument
                // of string goes from "InArgument" to "In Argument" and returns "In Argument
                // String>".
                var splitPattern = string.Join(" ", Regex.Split(plainTypeName, "(?<!^)(?=[A-Z])"));
                return $"{splitPattern} {string.Join(" ", closedGenericParams)}" + ">";
            }
            // Arguments are formatted recursively and joined with commas without spaces.
            // Dictionary of string and List of int gives
            // "System.Collections.Generic.Dictionary<System.String,System.Collections.Generic.List<System.Int32>>".
            return $"{plainTypeName}<{string.Join(",", closedGenericParams)}>";
        }
    }
}
