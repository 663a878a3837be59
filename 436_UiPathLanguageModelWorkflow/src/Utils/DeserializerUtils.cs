using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Utils
{
    internal static class DeserializerUtils
    {
        public static readonly Type FallbackActivityType = typeof(Sequence);
        public static readonly string FallbackTriggerTypeName = "UiPath.Core.Activities.ManualTrigger";

        /// <summary>
        /// Only the three non-generic argument bases are accepted; each becomes an object-typed
        /// argument, so the string is carried as a literal value and never parsed as an expression.
        /// </summary>
        public static Argument GetArgumentFromValue(Type argumentType, string value)
        {
            if (argumentType == typeof(InArgument))
            {
                return new InArgument<object>(value);
            }
            else if (argumentType == typeof(OutArgument))
            {
                // Out and InOut arguments need a location, so the string becomes the default of a
                // new object variable.
                return new OutArgument<object>(new Variable<object> { Default = new Literal<object>(value) });
            }
            else if (argumentType == typeof(InOutArgument))
            {
                return new InOutArgument<object>(new Variable<object> { Default = new Literal<object>(value) });
            }
            else
            {
                throw new InvalidCastException("Unsupported target type: " + argumentType.FullName);
            }
        }

        /// <summary>
        /// Builds a typed argument such as InArgument&lt;int&gt; from text; argumentType must be a
        /// closed generic whose first type argument is the value type.
        /// </summary>
        public static Argument GetGenericArgumentFromValue(Type argumentType, string value, WorkflowGeneratorContext context, AutopilotExpressionLanguage expressionLanguage)
        {
            Type parameterType = argumentType.GetGenericArguments()[0];
            object typedValue = null;

            // the value is string
            if (parameterType.IsAssignableFrom(typeof(string)))
            {
                // A string holding a quote cannot be stored as a plain literal, so it is turned
                // into a quoted expression instead.
                if (value.Contains("\""))
                {
                    if (expressionLanguage == AutopilotExpressionLanguage.VisualBasic)
                    {
                        // VB escapes a quote by doubling it, for example a"b becomes "a""b".
                        value = "\"" + value.Replace("\"", "\"\"") + "\"";
                    }
                    else
                    {
                        // C# escapes a quote with a backslash, for example a"b becomes "a\"b".
                        value = "\"" + value.Replace("\"", "\\\"") + "\"";
                    }
                    return ConvertExpressionToArgument(value, argumentType, context, expressionLanguage);
                }

                typedValue = value;
            }
            else
            {
                // the value is not a string so get the actual type (if no actual type is found then treat the
                // value as expression and create an expression model for that)
                try
                {
                    // A failed conversion is swallowed on purpose, so text that is not a literal
                    // of the type is kept as raw text and handled as an expression below.
                    typedValue = ConvertStringToType(value, parameterType);
                }
                catch (System.Exception _)
                {
                }

                if (typedValue == null)
                {
                    typedValue = value;
                }
            }

            // Enumerable types other than string get their text set as an inner expression,
            // because FromValue cannot hold an initializer written as text. Out and in-out types have
            // no FromValue, so they take the same path.
            if (parameterType.IsEnumerableNonString() || argumentType.GetMethod("FromValue") == null)
            {
                Argument arg = (Argument)Activator.CreateInstance(argumentType);
                WorkflowUtils.SetArgumentInnerExpression(arg, value, expressionLanguage);

                return arg;
            }
            else
            {
                // FromValue is looked up by reflection because the closed generic argument type is
                // only known at runtime.
                var arg = argumentType.GetMethod("FromValue").Invoke(null, new object[] { typedValue });
                return (Argument)arg;
            }
        }

        /// <summary>
        /// The order of checks matters: int and bool are tried before string, so for an object
        /// target "5" becomes an int and "true" a bool; other text stays a string. Throws
        /// InvalidCastException when nothing converts.
        /// </summary>
        public static object ConvertStringToType(this string blob, Type blobType)
        {
            if (blobType.IsEnum)
            {
                // Enum.Parse throws on unknown names, and is not wrapped in InvalidCastException
                // like the other failures.
                return Enum.Parse(blobType, blob);
            }
            else if (int.TryParse(blob, out int _value) && blobType.IsAssignableFrom(typeof(int)))
            {
                return _value;
            }
            else if (bool.TryParse(blob, out bool _boolValue) && blobType.IsAssignableFrom(typeof(bool)))
            {
                return _boolValue;
            }
            else if (blobType.IsAssignableFrom(typeof(string)))
            {
                return blob;
            }
            else if (blobType.IsAssignableFrom(typeof(DateTime)) && DateTime.TryParse(blob, out DateTime _dtValue))
            {
                return _dtValue;
            }
            else
            {
                try
                {
                    // Last resort through the type's TypeConverter; any failure, including a
                    // missing converter, is rethrown as InvalidCastException.
                    return TypeDescriptor.GetConverter(blobType).ConvertFromString(blob);
                }
                catch (Exception _)
                {
                    throw new InvalidCastException("Unable to convert value " + blob + " to type " + blobType.FullName);
                }
            }
        }

        /// <summary>
        /// Creates the argument for the expression. When the target argument type is not generic, the generic
        /// type is inferred from the variables in scope, falling back to <see cref="object"/>.
        /// </summary>
        /// <param name="expression">The expression</param>
        /// <param name="targetArgumentType">The targer argument type</param>
        /// <param name="context">Workflow generator context</param>
        /// <param name="expressionLanguage">The expression language type</param>
        /// <returns>The argument for the respective expression</returns>
        public static Argument ConvertExpressionToArgument(string expression, Type targetArgumentType, WorkflowGeneratorContext context, AutopilotExpressionLanguage expressionLanguage)
        {
            Argument actArgument;

            if (!string.IsNullOrEmpty(expression))
            {
                // if expression exists, that means the target generic type needs to be:
                // InArgument/OutArgument/InOutArgument with the type and cannot be of type:
                // InArgument, OutArgument or InOutArgument

                if (!targetArgumentType.IsAbstract && targetArgumentType.IsGenericType && WorkflowUtils.IsSupportedArgumentType(targetArgumentType))
                {
                    // in this case, the targetArgumentType is already set to a generic type like:
                    // InArgument<string>, OutArgument<string> or InOutArgument<string> so use it as it is.
                    targetArgumentType = targetArgumentType;
                }
                else if (WorkflowUtils.IsSupportedArgumentType(targetArgumentType))
                {
                    // in this case, the generic type needs to be added to the identifier and that argument type
                    // gets returned based on the expression
                    var identifierType = TryGetVariableTypeFromExpression(expression, context);

                    // A bare non-generic base is closed over the type of the variable the
                    // expression names, for example InArgument with a string variable becomes
                    // InArgument<string>.
                    if (identifierType != null)
                    {
                        targetArgumentType = targetArgumentType == typeof(OutArgument)
                            ? typeof(OutArgument<>).MakeGenericType(identifierType)
                            : targetArgumentType == typeof(InArgument)
                                ? typeof(InArgument<>).MakeGenericType(identifierType)
                                : targetArgumentType == typeof(InOutArgument)
                                    ? typeof(InOutArgument<>).MakeGenericType(identifierType)
                                    : targetArgumentType;
                    }
                    else
                    {
                        // when the variable type is not set, default to an argument of type object
                        targetArgumentType = targetArgumentType == typeof(OutArgument) ? typeof(OutArgument<object>) :
                            targetArgumentType == typeof(InArgument) ? typeof(InArgument<object>) :
                            targetArgumentType == typeof(InOutArgument) ? typeof(InOutArgument<object>) : targetArgumentType;
                    }
                }
                else
                {
                    // the target type is not a supported argument type, so keep it as it is.
                    targetArgumentType = targetArgumentType;
                }

                // Non-argument targets cannot hold an expression, so null is returned for them
                // rather than an argument.
                if (typeof(Argument).IsAssignableFrom(targetArgumentType))
                {
                    actArgument = WorkflowUtils.CreateArgumentFromObject(targetArgumentType, expression, expressionLanguage);
                }
                else
                {
                    return null;
                }
            }
            else 
            {
                //  if the expression is null or empty then a simple object needs to be created, otherwise the above logic fails
                actArgument = (Argument)Activator.CreateInstance(
                    targetArgumentType == typeof(OutArgument) ? typeof(OutArgument<object>) :
                    targetArgumentType == typeof(InArgument) ? typeof(InArgument<object>) :
                    targetArgumentType == typeof(InOutArgument) ? typeof(InOutArgument<object>) : targetArgumentType);
            }

            return actArgument;
        }

        /// <summary>
        /// Returns null when the target is neither assignable from IEnumerable of the element type
        /// nor instantiable. Text items, and every item of a string target, are quoted and escaped;
        /// other items are written as C# literals, for example [1, 2] gives { 1, 2 }.
        /// </summary>
        public static string ConvertEnumerableToInitializerExpression(IEnumerable enumerable, Type targetType)
        {
            IList<bool> isArray = new List<bool>();
            var elemType = GetUnderlyingEnumerableType(targetType, ref isArray);
            var initializerExpression = new StringBuilder();

            // Targets that accept a plain IEnumerable of the element type get an array
            // initializer; others need a constructor named after the concrete type.
            if (!targetType.IsAssignableFrom(typeof(IEnumerable<>).MakeGenericType(elemType)))
            {
                // only produce initializer expression with List<> or Dictionary<> types
                if (targetType.IsInstantiable())
                {
                    initializerExpression.Append($"new {SerializerUtils.GetClosedGenericTypeName(targetType)} {{ ");
                }
                else
                {
                    return null;
                }
            }
            else
            {
                initializerExpression.Append($"new {elemType}[] {{ ");
            }

            initializerExpression.Append(string.Join(", ", enumerable.Cast<object>().Select(val => ToInitializerItem(val, elemType))));
            initializerExpression.Append(" }");

            return initializerExpression.ToString();
        }

        private static string ToInitializerItem(object val, Type elemType)
        {
            if (val is string || elemType == typeof(string))
            {
                return "\"" + Convert.ToString(val).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            }

            if (val is bool b)
            {
                return b ? "true" : "false";
            }

            return Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For an enumerable like <c>List{List{string}}</c> this method will return <c>List{string}</c>.<br/>
        /// For arrays like <c>string[][]</c> this method will return <c>string[]</c>.
        /// </summary>
        /// <param name="parentType"></param>
        /// <param name="isArray">True for indexes where the type at that dimension is an actual array.</param>
        /// <returns></returns>
        public static Type GetUnderlyingEnumerableType(Type parentType, ref IList<bool> isArray)
        {
            // isArray records one flag per nesting level, outermost first, and the caller must
            // pass a list to fill.
            if (parentType.IsGenericType && parentType.IsAssignableTo(typeof(IEnumerable)))
            {
                isArray.Add(false);
                return GetUnderlyingEnumerableType(parentType.GetGenericArguments()[0], ref isArray);
            }

            if (parentType.IsArray)
            {
                isArray.Add(true);
                return GetUnderlyingEnumerableType(parentType.GetElementType(), ref isArray);
            }

            // at this point, we are dealing with non string enumerbales
            if (parentType.IsEnumerableNonString())
            {
                // Non-generic enumerables other than string carry no element type, so object is
                // used.
                return typeof(object);
            }

            return parentType;
        }


        public static string ReplaceVariableReferences(this string expression, WorkflowGeneratorContext context)
        {
            // Only the single renamed identifier reported by the context is replaced, at every
            // occurrence, including inside longer names that contain it.
            if (context.TryGetRenamedIdentifier(expression, out var varName, out var newName))
            {
                return expression.Replace(varName, newName);
            }
            else
            {
                return expression;
            }
        }

        /// <summary>
        /// Given the CSharp expression, search for matching var(s) in the scoped variables dictionary and assign the type value
        /// </summary>
        /// <param name="expression">Expression String</param>
        /// <param name="context">Workflow Generator Context</param>
        /// <returns>Type of variable based on the simple String expression</returns>
        public static Type TryGetVariableTypeFromExpression(string expression, WorkflowGeneratorContext context)
        {
            context.TryGetVariableType(expression, out Type varType);

            return varType;
        }

        public static bool IsListOfActivities(ParameterModel model)
        {
            return model is ParameterListParamModel listModel
                && listModel.Values.All(c => c is ActivityModel);
        }

        public static string GetPropertyExpressionFromParams(IDictionary<string, ParameterModel> parameters, string paramName)
        {
            if (parameters.TryGetValue(paramName, out var itemFromParams))
            {
                return itemFromParams is IValueParameterModel valueParamModel ? valueParamModel.Value : null;
            }

            return null;
        }

        /// <summary>
        /// varName is put into the pattern unescaped, and only the character after it is checked,
        /// so a name that ends another identifier also matches.
        /// </summary>
        public static bool ExpressionContainsVar(string expression, string varName)
        {
            return Regex.Match(expression, $"{varName}(?=\\W|$)").Success;
        }

        public static string GetDisplayName(this object target)
        {
            return target is Activity activity ? activity.DisplayName : target.GetType().ToString();
        }

        /// <summary>
        /// On failure the error is thrown or recorded as doThrow says, and the unconverted C# text
        /// is returned so callers always get a string.
        /// </summary>
        public static async Task<string> ConvertCSharpExpressionToVBAsync(string expressionString,
            ICodeConverterService codeConvertor,
            WorkflowGeneratorContext context, bool doThrow)
        {
            var res = await codeConvertor.ConvertCSharpToVBAsync(expressionString, context.NamespaceImports, context.GetCurrentScopeVariables(), context.AssembliesDict);

            if (res.Success)
            {
                return res.ConvertedCode;
            }
            else
            {
                WorkflowUtils.ThrowOrAddError($"Failed to convert CSharp expression: {expressionString} to VB. Error: {res.Error}.", doThrow, context.Errors);
                return expressionString;
            }
        }

        /// <summary>
        /// Only the outermost angle brackets are split, and a top-level comma means more than one
        /// argument; a nested comma such as List&lt;Dictionary&lt;a,b&gt;&gt; is not counted.
        /// </summary>
        public static bool HasSingleGenericArg(string typeStr, out string genericType, out string genericArgType)
        {
            genericType = null;
            genericArgType = null;
            var match = Regex.Match(typeStr, @"^(.+?)<(.+)>$");
            if (!match.Success)
            {
                return false;
            }

            genericType = match.Groups[1].Value;
            genericArgType = match.Groups[2].Value;

            return TypeNameResolver.SplitTopLevelArguments(genericArgType).Length == 1;
        }

        public static async Task<Type> GetExpressionReturnTypeAsync(string expression, WorkflowGeneratorContext context,
            bool doThrow, IMetadataReferenceProvider metadataProvider)
        {
            // Only scope variables that the expression mentions become lambda parameters, so the
            // compiled lambda sees the same names with their types.
            var varsFromDict = context.GetCurrentScopeVariables().Where((kv) => ExpressionContainsVar(expression, kv.Key))
                .ToDictionary((v) => v.Key, (v) => v.Value);

            // An expression that is exactly a variable name needs no compilation; its declared
            // type is returned.
            if (varsFromDict.Any(@var => @var.Key == expression))
            {
                return varsFromDict.First(@var => @var.Key == expression).Value;
            }

            // The expression becomes a lambda body, for example "(System.Int32 x) => x + 1", and
            // its return type is read from the compiled delegate. Regex.Unescape undoes backslash
            // escapes left outside string literals.
            string funcDecl = $"({string.Join(", ", varsFromDict.Select(kv => $"{SerializerUtils.GetClosedGenericTypeName(kv.Value, false)} {kv.Key}"))}) => {Configurators.ExpressionConfigurator.UnescapeOutsideStringLiterals(expression)}";

            var contextTypes = context.GetCurrentScopeVariables().Values.ToList();
            // The current activity's type is added so its assembly and namespaces are referenced
            // when compiling.
            if (context.CurrentProcessingActivity != null)
            {
                contextTypes.Add(context.CurrentProcessingActivity.GetType());
            }

            var asms = CompileUtils.GetRequiredAssemblies(context.AssembliesDict, contextTypes);
            var refs = CompileUtils.GetRefs(asms, metadataProvider);
            var namespaces = CompileUtils.GetRequiredNamespaces(asms, context.NamespaceImports ?? new List<string>());
            var scriptOptions = ScriptOptions.Default
                .WithReferences(refs)
                .AddImports(namespaces);
            
            Type expressionReturnType = null;

            try
            {
                dynamic scriptObj = await CSharpScript.EvaluateAsync(funcDecl, scriptOptions);
                expressionReturnType = scriptObj.Method.ReturnType;
            }
            catch (CompilationErrorException ce)
            {
                // On failure the result is null unless doThrow makes ThrowOrAddError throw.
                WorkflowUtils.ThrowOrAddError("Failed to compile " + $"`{expression}` " + ce.Message, doThrow, context.Errors);
            }
            catch (Exception ex)
            {
                WorkflowUtils.ThrowOrAddError("Failed to evaluate " + $"`{expression}` " + ex.Message, doThrow, context.Errors);
            }

            return expressionReturnType;
        }
    }
}
