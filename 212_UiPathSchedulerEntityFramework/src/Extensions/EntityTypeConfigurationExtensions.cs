using System;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UiPath.Scheduler.EntityFramework.IndexExtensions;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.EntityFramework.Extensions
{

    public static class EntityTypeConfigurationExtensions
    {
        /// <summary>
        /// Similar to EntityTypeConfiguration.Property() but uses reflection to call the right overload
        /// since EF can't find it on its own
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <typeparam name="TKey">Key type</typeparam>
        /// <param name="configuration">Entity type configuration</param>
        /// <param name="propertyAccessor">Key property accessor</param>
        /// <returns>The primitive property configuration</returns>
        /// <exception cref="NotSupportedException">If TKey is not a supported type (see EntityTypeConfiguration.Property overloads)</exception>
        public static PrimitivePropertyConfiguration KeyProperty<T, TKey>(this EntityTypeConfiguration<T> configuration, Expression<Func<T, TKey>> propertyAccessor) where T : class
        {
            // EntityTypeConfiguration.Property has overloads per key shape: string, structs
            // through a generic parameter, and Nullable structs. This loop finds the one for TKey.
            var keyType = typeof(TKey);
            var mustCloseMethodGenerics = true;
            var actualKeyType = keyType;

            MethodInfo method = null;
            foreach (var aMethod in configuration.GetType().GetMethods().Where(m => m.Name == "Property").ToList())
            {
                var aMethodParams = aMethod.GetParameters();
                if (aMethodParams.Length != 1)
                    continue;

                // The string overload is not generic, so it is matched by its exact parameter type
                // and is not closed later.
                if (keyType == typeof(string))
                {
                    if (aMethodParams[0].ParameterType != typeof(Expression<Func<T, TKey>>))
                        continue;

                    method = aMethod;
                    mustCloseMethodGenerics = false;
                    break;
                }
                else
                {
                    if (!aMethodParams[0].ParameterType.IsGenericType || aMethodParams[0].ParameterType.GetGenericTypeDefinition() != typeof(Expression<>))
                        continue;

                    var exprGenArgs = aMethodParams[0].ParameterType.GetGenericArguments();
                    if (exprGenArgs.Length != 1 || !exprGenArgs[0].IsGenericType || exprGenArgs[0].GetGenericTypeDefinition() != typeof(Func<,>))
                        continue;

                    var funcGenArgs = exprGenArgs[0].GetGenericArguments();
                    if (funcGenArgs.Length != 2 || funcGenArgs[0] != typeof(T))
                        continue;

                    var isNullable = keyType.IsNullable(out Type nullableType);
                    // Non-nullable keys match the overload whose Func result is the bare generic
                    // parameter.
                    if (!isNullable && funcGenArgs[1].IsGenericParameter)
                    {
                        method = aMethod;
                        break;
                    }
                    else if (isNullable && funcGenArgs[1].IsGenericType && funcGenArgs[1].GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        method = aMethod;
                        actualKeyType = nullableType;
                        break;
                    }
                }
            }

            if (method != null)
            {
                if (mustCloseMethodGenerics)
                    method = method.MakeGenericMethod(actualKeyType);

                // Invoke passes the accessor unchanged, so its expression type must match the
                // overload selected.
                return method.Invoke(configuration, new[] { propertyAccessor }) as PrimitivePropertyConfiguration;
            }
            else
            {
                throw new NotSupportedException("Specified key type " + typeof(TKey).GetFullName() + " is not supported");
            }
        }

        /// <summary>
        /// Adds the given index atttributes to the PrimitivePropertyConfiguration so that
        /// custom migration tasks can retrieve them and add to the migration script
        /// </summary>
        /// <param name="propertyConfiguration">Property configuration</param>
        /// <param name="attributes">One or more index attributes to add</param>
        /// <returns>The primitive property configuration</returns>
        public static PrimitivePropertyConfiguration AddIndexAttributes(this PrimitivePropertyConfiguration propertyConfiguration, params ExtendedIndexAttribute[] attributes)
        {
            // Adding the annotation again on the same property may replace the one set earlier.
            return propertyConfiguration.HasColumnAnnotation(ExtendedIndexAnnotation.AnnotationName, new ExtendedIndexAnnotation(attributes));
        }
    }
}
