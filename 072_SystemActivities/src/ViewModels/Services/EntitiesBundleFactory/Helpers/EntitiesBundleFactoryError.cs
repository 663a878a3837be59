/*
 * Catalogue of entity-generation errors, each pairing a stable code with a default English
 * message. Each static property builds a fresh instance on every read, so changing the public
 * fields of one instance never affects another, and the private constructor makes these properties
 * the only source. Placeholders follow the arguments EntitiesBundleFactoryExceptionBuilder
 * supplies to string.Format: {0} is the node path or name, {1} a comma-separated list of type
 * names.
 */
namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal sealed class EntitiesBundleFactoryError
    {
        /// <summary>
        /// Machine-readable code; every code here carries the "EntitiesBundleFactory_" prefix.
        /// </summary>
        public string ErrorCode;
        /// <summary>
        /// Composite-format template; text shown to users needs string.Format first, or the braces
        /// stay literal.
        /// </summary>
        public string DefaultErrorMessage;

        /// <summary>
        /// Private so instances come only from the static properties below.
        /// </summary>
        private EntitiesBundleFactoryError()
        {
        }

        public static EntitiesBundleFactoryError UnknownError
        {
            // Expression-bodied getter, so every access allocates a new object; reading the
            // property twice gives two distinct instances.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_UnknownError",
                DefaultErrorMessage = "Entity generation failed due to an unexpected error."
            };
        }

        public static EntitiesBundleFactoryError RootElementArrayNotUniform
        {
            // No placeholders, so formatting with node arguments returns this text unchanged.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_RootElementArrayNotUniform",
                DefaultErrorMessage = "The root JSON element must be a uniform array of objects."
            };
        }

        public static EntitiesBundleFactoryError RootElementValueTypeNotSupported
        {
            // {0} is the root element's name or path and {1} the value type found, e.g. "Root" and
            // "string" give "The root JSON element 'Root' can not be value type 'string'. ...".
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_RootElementValueTypeNotSupported",
                DefaultErrorMessage = "The root JSON element '{0}' can not be value type '{1}'. It must be either an object or an array of objects."
            };
        }

        public static EntitiesBundleFactoryError RootElementTokenNotRecognized
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_RootElementTokenNotRecognized",
                DefaultErrorMessage = "The root JSON element '{0}' must be either an object or an array of objects. The current type '{1}' is not recognized or supported."
            };
        }

        public static EntitiesBundleFactoryError PropertyConflictingTypes
        {
            // Only {0} is used; type names passed alongside are ignored by formatting.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyConflictingTypes",
                DefaultErrorMessage = "Property '{0}' has conflicting property types."
            };
        }

        public static EntitiesBundleFactoryError PropertyArrayNotUniform
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyArrayNotUniform",
                DefaultErrorMessage = "Property '{0}' of array type is not uniform. Some array items have conflicting types."
            };
        }

        public static EntitiesBundleFactoryError PropertyTypeMismatch
        {
            // {0} names the property and {1} its declared type.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyTypeMismatch",
                DefaultErrorMessage = "Property '{0}' does not match its type '{1}'."
            };
        }

        public static EntitiesBundleFactoryError PropertyStructureNotSupported
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyStructureNotSupported",
                DefaultErrorMessage = "Structure of property '{0}' is not supported."
            };
        }

        public static EntitiesBundleFactoryError PropertyUnknownType
        {
            // {0} names the property, {1} its reported type.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyUnknownType",
                DefaultErrorMessage = "Property '{0}' is of unknown type '{1}'."
            };
        }

        public static EntitiesBundleFactoryError PropertyNestedArrays
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_PropertyNestedArrays",
                DefaultErrorMessage = "Property '{0}': nested arrays are not supported."
            };
        }

        public static EntitiesBundleFactoryError EmptyRootElement
        {
            // Like UnknownError, this text has no placeholders.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_EmptyRootElement",
                DefaultErrorMessage = "Root JSON element must not be empty, at least one child element is required."
            };
        }

        public static EntitiesBundleFactoryError EmptyRootSchema
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_EmptyRootSchema",
                DefaultErrorMessage = "Root JSON Schema must describe an object or an array of objects with at least one property defined."
            };
        }

        public static EntitiesBundleFactoryError FailedToEscapeSchemaIdentifier
        {
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_SchemaTypeKeywordRequired",
                DefaultErrorMessage = "Failed to escape schema identifier for property '{0}'."
            };
        }

        public static EntitiesBundleFactoryError InvalidRootName
        {
            // {0} is the rejected root name; with no {1}, any supplied type names are dropped.
            get => new()
            {
                ErrorCode = "EntitiesBundleFactory_InvalidRootName",
                DefaultErrorMessage = "The root object name '{0}' is not a valid C# class name."
            };
        }
    }
}
