/*
 * Bridges workflow generation to the platform's dynamic activities service. Each service call
 * first resolves the service by an activity type's full name, then asks it whether an activity is
 * supported, fetches the activity's details, or builds a new activity from a configuration and
 * arguments. Details come back untyped, and the helpers below check and unpack them into visible
 * field argument types, managed property names and existing arguments. CreateArguments turns
 * generated parameter models into field arguments, declaring variables in the shared context as it
 * goes, and removes each matched parameter from the caller's dictionary.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.DynamicActivities
{
    internal class DynamicActivitiesServiceWrapper
    {
        public static async Task<object> GetDynamicActivityDetails(Activity activity)
        {
            // The service is looked up by the activity's full type name, with an empty string when
            // the name is null.
            return await PlatformHelper.ResolveDynamicActivitiesServiceUnsafe(activity.GetType().FullName ?? "")
                .GetDynamicActivityDetails(activity, CancellationToken.None);
        }

        public static List<(string Name, Type ClrType)> GetDynamicProps(object details)
        {
            // Any other object, null included, fails the pattern check and raises
            // ArgumentException.
            if (!(details is DynamicActivityDetails activityDetails))
            {
                throw new ArgumentException("details is not DynamicActivityDetails");
            }
            
            // Only fields visible by default are kept. An In field becomes InArgument<T> and every
            // other field type becomes OutArgument<T>, where T is resolved from the field's CLR
            // type name.
            return activityDetails.Fields
                .Where(f => f.VisibleByDefault)
                .Select(f => (f.Id, f.FieldType == DynamicActivityFieldType.In
                    ? typeof(InArgument<>).MakeGenericType(Type.GetType(f.ClrType))
                    : typeof(OutArgument<>).MakeGenericType(Type.GetType(f.ClrType)))
                ).ToList();

        }

        public static IEnumerable<string> GetManagedProps(object details)
        {
            if (!(details is DynamicActivityDetails activityDetails))
            {
                throw new ArgumentException("details is not DynamicActivityDetails");
            }
            // Returns an empty sequence rather than null when the details carry no managed
            // property names.
            return activityDetails?.ManagedDynamicProperties ?? Enumerable.Empty<string>();
        }

        public static IEnumerable<(string Name, Argument value)>? GetArguments(object details)
        {
            if (!(details is DynamicActivityDetails activityDetails))
            {
                throw new ArgumentException("details is not DynamicActivityDetails");
            }
            var args = activityDetails.Arguments;
            // Unlike GetManagedProps, this returns null when the details have no arguments. The
            // projection is lazy.
            return args?.Select(a => (a.Id, a.Argument));
        }

        public static bool IsDapActivity(Activity activity)
        {
            return PlatformHelper
                .ResolveDynamicActivitiesServiceUnsafe(activity.GetType().FullName ?? "")
                .IsSupported(activity);
        }

        public static async Task<Activity> CreateDynamicActivity(Type activityType, DynamicActivityDetails activityDetails, string activityTypeId, List<DynamicActivityFieldArgument> fieldArgs)
        {
            // A missing configuration is sent as an empty string, and the mappings may be null.
            var activity = await PlatformHelper.ResolveDynamicActivitiesServiceUnsafe(activityType.FullName ?? "")
                .CreateDynamicActivity(
                new DynamicActivityCreationParameters(
                    activityDetails?.ActivityConfiguration ?? "",
                    activityTypeId,
                    activityDetails?.Mappings)
                {
                    Arguments = fieldArgs
                }, CancellationToken.None);
            return activity;
        }
        
        public static async Task<List<DynamicActivityFieldArgument>> CreateArguments(IDictionary<string, ParameterModel> parameters, 
                                                                             List<DynamicActivityField> fields,
                                                                             WorkflowGeneratorContext context,
                                                                             ITypeNameResolver typeNameResolver,
                                                                             DeserializationOptions options,
                                                                             ICodeConverterService codeConverter,
                                                                             IMetadataReferenceProvider metadataProvider)

            {
                // Fields are keyed by Id, so duplicate Ids make ToDictionary throw before any
                // parameter is processed.
                var fieldsDict = fields.ToDictionary(f => f.Id);
                var arguments = new List<DynamicActivityFieldArgument>();

                foreach (var param in parameters)
                {
                    // Parameters whose key matches no field are skipped and stay in the
                    // dictionary.
                    if (fieldsDict.TryGetValue(param.Key, out var field))
                    {
                        // The result of the lookup is ignored. If the type is not found,
                        // argClrType stays null and both branches below fall back to string.
                        typeNameResolver.TryFindType(field.ClrType, null, out var argClrType);
                        var argumentType = field.FieldType == DynamicActivityFieldType.In
                            ? typeof(InArgument<>).MakeGenericType(argClrType ?? typeof(string))
                            : typeof(OutArgument<>).MakeGenericType(argClrType ?? typeof(string));
                        // A parameter value that is neither an expression nor a string literal
                        // still produces an entry, with a null argument.
                        Argument? argument = null;

                        if (param.Value is ExpressionModel expParam)
                        {
                            var expressionStr = DeserializerUtils.ReplaceVariableReferences(expParam.Value, context);

                            if (options.TryCreateProposedOutVars != null)
                            {
                                // Proposed output variables are added to the last scope in
                                // Variables only when no variable of that name is already known,
                                // so existing declarations keep their types.
                                foreach (var pair in await options.TryCreateProposedOutVars(expressionStr))
                                {
                                    if (!context.TryGetVariableType(pair.Key, out _))
                                    {
                                        context.Variables.Last().Add(pair.Key, pair.Value);
                                    }
                                }
                            }

                            var provider = new Microsoft.CSharp.CSharpCodeProvider();
                            // A bare, undeclared identifier bound to an Out field gets a new
                            // variable of the field's type. For example, the expression "total" on
                            // an Int32 out field declares total as Int32.
                            if (options.CreateMissingOutputVariables && field.FieldType == DynamicActivityFieldType.Out
                                && provider.IsValidIdentifier(expressionStr) && !context.TryGetVariableType(expressionStr, out _))
                            {
                                var type = argClrType ?? typeof(string);
                                context.Variables.Last().Add(expressionStr, type);
                            }

                            // Validation runs after the variables are declared, so references to
                            // those variables can resolve. Any exception from type checking blanks
                            // the expression instead of failing the whole call.
                            if (options.ClearInvalidExpressions)
                            {
                                try
                                {
                                    await DeserializerUtils.GetExpressionReturnTypeAsync(expressionStr, context, true, metadataProvider);
                                }
                                catch (Exception)
                                {
                                    expressionStr = "";
                                }
                            }

                            // Conversion to Visual Basic is skipped for empty expressions,
                            // including ones cleared just above.
                            if (options.ExpressionLanguage == AutopilotExpressionLanguage.VisualBasic &&
                                options.ConvertCSharpExpressions && !string.IsNullOrEmpty(expressionStr))
                            {
                                expressionStr = await DeserializerUtils.ConvertCSharpExpressionToVBAsync(
                                    expressionStr, codeConverter, context, options.AbortOnParameterError);
                            }

                            argument = WorkflowUtils.CreateArgumentFromObject(argumentType,
                                expressionStr,
                                options.ExpressionLanguage);

                        }
                        else if (param.Value is StringLiteralModel strParam)
                        {
                            argument = DeserializerUtils.GetGenericArgumentFromValue(argumentType,
                                strParam.Value,
                                context,
                                options.ExpressionLanguage);
                        }
                        arguments.Add(new DynamicActivityFieldArgument(field.Id, argument));
                        // Removing the consumed key leaves the caller's dictionary holding only
                        // parameters that matched no field.
                        parameters.Remove(param.Key);
                    }
                }
                return arguments;
            }

    }
}
