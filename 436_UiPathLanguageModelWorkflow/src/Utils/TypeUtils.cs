using System.Activities;
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Platform.DynamicActivities;
namespace UiPath.LanguageModel.Workflow.Utils
{
    /// <summary>
    /// Reflection helpers for closing open generic types and finding argument-typed properties.
    /// </summary>
    internal static class TypeUtils
    {
        /// <summary>
        /// Given the type check if there is any constraints by inheritance on the generic type parameters
        /// </summary>
        /// <param name="type">The generic type to check the generic type parameters are constrained or not</param>
        /// <returns>IEnumerable{Type} - An IEnumerable stream for each generic type in the generic type definition for example: <code>ForEachRow{T}</code> returns array with single type and <code>AsyncForEach{T,V}</code> returns an array containing 2 types</returns>
        public static (IEnumerable<Type>, Type) TryGetInferredGenericTypes(Type type)
        {
            var genericTypes = new List<Type>();

            var genArgs = type.GetGenericArguments();


            foreach (var genericArg in genArgs)
            {
                var constraints = genericArg.GetGenericParameterConstraints();
                if (constraints.Any())
                {
                    foreach (var genericParameterConstraint in constraints)
                    {
                        // if the constraint is base type or interface
                        if (genericParameterConstraint.IsAbstract || genericParameterConstraint.IsInterface)
                        {
                            // search for any exported type that are NOT interface or abstract and that is derived from the constraint
                            var availableKnownTypeOrNull = genericParameterConstraint.Assembly.GetExportedTypes()
                                .Where(t => t.IsAssignableTo(genericParameterConstraint) && !t.IsInterface && !t.IsAbstract)
                                .FirstOrDefault();

                            if (availableKnownTypeOrNull is not null)
                            {
                                genericTypes.Add(availableKnownTypeOrNull);
                                break;
                            }

                            // if there are no concrete definitions in the constraint's assembly then search the exported types of the type's assembly
                            var result = type.Assembly.GetExportedTypes()
                                .Where(t => t.IsAssignableTo(genericParameterConstraint)
                                    && !t.IsInterface && !t.IsAbstract)
                                .FirstOrDefault();

                            // if there are no known types for the constraint abstraction then then return the error
                            // result null and the type generic parameter
                            if (result is null)
                            {
                                return (null, genericParameterConstraint);
                            }
                            else
                            {
                                genericTypes.Add(result);
                            }

                            break;

                        }
                        // the genericParameterConstraint is Concrete -> use the constraint to specify the generic type info
                        // in this case TMessage of ExecuteActionPublisher<TMessage> where where TMessage : MessageEnvelope<ValueType>
                        genericTypes.Add(genericParameterConstraint);

                        break;
                    }
                }
                else
                {
                    // if no constraints are found then generate object type
                    genericTypes.Add(typeof(object));
                }
            }

            return (genericTypes, null);
        }

        /// <summary>
        /// The first letter is upper-cased to match property names. When varType is given, generic
        /// argument properties of that type are tried first, then the non-generic argument bases,
        /// then a lookup by name alone; propertyName must not be empty.
        /// </summary>
        public static PropertyInfo GetPropertyInfo(object targetObject, string propertyName, Type varType = null)
        {
            var propName = char.ToUpper(propertyName[0]) + (propertyName.Length > 1 ? propertyName[1..] : "");
            if (varType != null)
            {
                List<Type> argList = new List<Type>() { 
                    typeof(InArgument<>).MakeGenericType(varType),
                    typeof(OutArgument<>).MakeGenericType(varType),
                    typeof(InOutArgument<>).MakeGenericType(varType)
                };

                foreach (var item in argList)
                {
                    var prop = targetObject.GetType().GetProperty(name: propName, returnType: item);
                    if (prop != null) return prop;
                }
            }

            List<Type> argList2 = new List<Type>() {
                    typeof(InArgument),
                    typeof(OutArgument),
                    typeof(InOutArgument),
                };

            foreach (var item in argList2)
            {
                var prop = targetObject.GetType().GetProperty(name: propName, returnType: item);
                if (prop != null) return prop;
            }

            return targetObject.GetType().GetProperty(propName);
        }
    
        /// <summary>
        /// The public property of a type named as a model names it (its first letter upper-cased).
        /// </summary>
        public static PropertyInfo GetPropertyInfo(this Type type, string propertyName)
        {
            var propName = char.ToUpper(propertyName[0]) + (propertyName.Length > 1 ? propertyName[1..] : "");
            return type.GetProperty(propName);
        }

        /// <summary>
        /// Reads a value of a configuration: an enum from its name or number (any case), anything
        /// else from its JSON; an empty text gives the default.
        /// </summary>
        public static T Deserialize<T>(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return default;
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), text.Trim('"'), ignoreCase: true);
            }

            return JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// The CLR type that models a dynamic activity's field JSON.
        /// </summary>
        public static Type ClrTypeFromFieldJObject(JObject field) => typeof(DynamicActivityField);

        public static object FromJObject(JObject jObject, Type type) => jObject?.ToObject(type);
}
}
