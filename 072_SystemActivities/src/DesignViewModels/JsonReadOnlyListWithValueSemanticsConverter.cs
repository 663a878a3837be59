/*
 * Newtonsoft.Json converter that writes a ReadOnlyListWithValueSemantics as a Wrapper object whose
 * Values property holds the items, and reads it back through the same wrapper. Both directions
 * build the closed generic types by reflection from the list's single type argument. Because the
 * serializer only sees the Wrapper, the JsonConverter attribute on the list type does not route
 * the call straight back into this converter.
 */
namespace System.Activities.DesignViewModels
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Takes care of serializing/deserializing <see cref="ReadOnlyListWithValueSemantics{T}"/>
    /// </summary>
    public class JsonReadOnlyListWithValueSemanticsConverter : JsonConverter
    {
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            if (!objectType.IsGenericType) // Shortcut for better performance
            {
                return false;
            }

            // Only closed ReadOnlyListWithValueSemantics types pass; other generic types such as
            // List<T> return false.
            return objectType.GetGenericTypeDefinition() == typeof(ReadOnlyListWithValueSemantics<>);
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var genericParamType = objectType.GetGenericArguments().First();

            var wrapperType = typeof(Wrapper<>).MakeGenericType(genericParamType);
            var wrapperItem = serializer.Deserialize(reader, wrapperType);

            // A JSON null gives a null wrapper, and the converter then returns null rather than an
            // empty list.
            if (wrapperItem == null)
            {
                return null;
            }

            var readOnlyListType = typeof(ReadOnlyListWithValueSemantics<>).MakeGenericType(genericParamType);
            // Wrapper<int> only supplies the property name; the lookup itself runs on the closed
            // wrapper type.
            var valuesProperty = wrapperType.GetProperty(nameof(Wrapper<int>.Values));
            // Reflection calls the list's constructor that takes IReadOnlyList<T>, which copies
            // the values again.
            return Activator.CreateInstance(readOnlyListType, valuesProperty.GetValue(wrapperItem));
        }

        /// <summary>
        /// <inheritdoc />
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is null)
            {
                serializer.Serialize(writer, null);
                return;
            }

            var genericParamType = value.GetType().GetGenericArguments().First();

            // The list itself is passed as the IReadOnlyList<T> constructor argument, and the
            // wrapper copies it into an array.
            var wrapperInstance = Activator.CreateInstance(typeof(Wrapper<>).MakeGenericType(genericParamType), value);
            serializer.Serialize(writer, wrapperInstance);
        }

        // Necessary in order to add support for IReadOnlyList
        internal class Wrapper<T>
        {
            public Wrapper(IReadOnlyList<T> values)
            {
                Values = values.ToArray();
            }

            public IReadOnlyList<T> Values { get; set; }
        }
    }
}
