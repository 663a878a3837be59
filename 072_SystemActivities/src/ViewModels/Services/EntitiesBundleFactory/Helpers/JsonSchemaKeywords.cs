/*
 * Constants for JSON Schema keywords and type names, so schema lookups share one spelling.
 */
namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal static class JsonSchemaKeywords
    {
        public const string TypeKeyword = "type";
        public const string MultipleOfKeyword = "multipleOf";
        public const string MaximumKeyword = "maximum";
        public const string MinimumKeyword = "minimum";
        public const string ExclusiveMaximumKeyword = "exclusiveMaximum";
        public const string ExclusiveMinimumKeyword = "exclusiveMinimum";
        public const string FormatKeyword = "format";
        public const string ItemsKeyword = "items";
        public const string PropertiesKeyword = "properties";
        public const string RequiredKeyword = "required";
        /// <summary>
        /// Reference keyword; the "$" is part of the property name to look up.
        /// </summary>
        public const string RefKeyword = "$ref";
        public const string TitleKeyword = "title";
        /// <summary>
        /// An x- prefixed extension keyword outside the standard JSON Schema vocabulary.
        /// </summary>
        public const string UiPathResourceKindKeyword = "x-uipath-resource-kind";

        /// <summary>
        /// Holds the seven standard type names, so Contains is false for Undefined and any other
        /// string.
        /// </summary>
        public static readonly HashSet<string> Keywords = new()
        {
            SchemaValueType.Object,
            SchemaValueType.Array,
            SchemaValueType.String,
            SchemaValueType.Number,
            SchemaValueType.Integer,
            SchemaValueType.Boolean,
            SchemaValueType.Null
        };

        /// <summary>
        /// Type names as written in a schema's "type" keyword.
        /// </summary>
        public static class SchemaValueType
        {
            public const string Object = "object";
            public const string Array = "array";
            public const string String = "string";
            public const string Number = "number";
            public const string Integer = "integer";
            public const string Boolean = "boolean";
            public const string Null = "null";

            /// <summary>
            /// Not a JSON Schema type and left out of Keywords.
            /// </summary>
            public const string Undefined = "undefined";
        }

        public static class WellKnownResourceKinds
        {
            public const string JobAttachment = "JobAttachment";
        }
    }
}
