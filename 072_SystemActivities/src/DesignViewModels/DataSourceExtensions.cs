/*
 * Adds helpers that attach a built data source to a design property and fill common builder
 * settings. ConfigureDataSource starts a builder, lets the caller's callback configure it, builds
 * the result and stores it on the property. The icon helper maps each item to a Type and then to
 * an icon name through a series of type tests.
 */
using System.Activities.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace System.Activities.DesignViewModels
{
    public static class DataSourceExtensions
    {
        public static DataSource<T> ConfigureDataSource<T>(this DesignProperty<T> designProperty,
            Func<IDataSourceRequiresId<T>, IDataSourceConfigured<T>> config)
        {
            // Build is called on whatever the callback returns.
            var ds = config(DataSourceBuilder<T>.Configure()).Build();
            designProperty.DataSource = ds;
            return ds;
        }

        public static IDataSourceConfigured<T> WithInArgumentSingleItemConverter<T>(this IDataSourceConfigured<T> builder)
        {
            // Items are wrapped as InArgument<T>. On the way back, only a Literal<T> expression
            // yields its value. A null argument or any other expression yields default(T), for
            // example 0 for int.
            return builder.WithSingleItemConverter(
                item => new InArgument<T>(item),
                value => value?.Expression is Literal<T> literal ? literal.Value : default(T));
        }

        public static IDataSourceConfigured<T> WithIconByType<T>(this IDataSourceConfigured<T> builder, Func<T, Type> typeFunction)
        {
            if (typeFunction == null)
            {
                throw new ArgumentNullException(nameof(typeFunction));
            }

            // typeFunction is checked for null now, but it is only called later, once per item
            // whose icon is requested.
            return builder.WithIcon(t => GetIconNameByItemType(typeFunction(t)));
        }

        /// <summary>
        /// The tests run in order and the first match wins, so specific types come before the broad
        /// enumerable test. A null type gives a null name, the same as the default icon function,
        /// and a type that matches no test gives ObjectIcon.
        /// </summary>
        private static string GetIconNameByItemType(Type type)
        {
            if (type == null)
            {
                return null;
            }

            if (type == typeof(Boolean))
            {
                return "BooleanIcon";
            }

            if (type.IsIntegralNumber())
            {
                return "IntegerIcon";
            }

            if (type.IsFloatingPointNumber())
            {
                // decimal is grouped with float and double here, so it also gets DoubleIcon.
                return "DoubleIcon";
            }

            if (type == typeof(string))
            {
                return "StringIcon";
            }

            if (type == typeof(DataTable))
            {
                return "DataTableIcon";
            }

            if (type.IsDictionary())
            {
                return "DictionaryIcon";
            }

            if (type.IsArray())
            {
                return "ArrayIcon";
            }

            return "ObjectIcon";
        }

        private static bool IsIntegralNumber(this Type type)
        {
            return type == typeof(byte) ||
                type == typeof(sbyte) ||
                type == typeof(short) ||
                type == typeof(ushort) ||
                type == typeof(int) ||
                type == typeof(uint) ||
                type == typeof(long) ||
                type == typeof(ulong);
        }

        private static bool IsFloatingPointNumber(this Type type)
        {
            return type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }

        private static bool IsDictionary(this Type type)
        {
            static bool IsGenericDictionaryInterface(Type e)
            {
                if (!e.IsGenericType)
                {
                    return false;
                }

                var gt = e.GetGenericTypeDefinition();
                return gt == typeof(IDictionary<,>) || gt == typeof(IReadOnlyDictionary<,>);
            }

            // The type itself is tested as well as its interfaces. GetInterfaces on a constructed
            // interface such as IDictionary<string, int> does not include that interface itself.
            return ActivityExtensions.Is<IDictionary>(type) ||
                IsGenericDictionaryInterface(type) ||
                type.GetInterfaces().Any(IsGenericDictionaryInterface);
        }

        private static bool IsArray(this Type type)
        {
            // Besides real arrays, the IEnumerable test also applies, so this check is broader
            // than Type.IsArray.
            return type.IsArray || ActivityExtensions.Is<IEnumerable>(type);
        }
    }
}
