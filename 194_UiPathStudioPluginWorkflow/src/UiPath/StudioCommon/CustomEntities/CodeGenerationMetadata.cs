/*
 * Reads an assembly's AssemblyMetadataAttribute key/value pairs once into an immutable dictionary
 * and exposes a fixed set of keys as typed properties. A missing key gives null for the string
 * properties, 0 for Id and an empty Version for GeneratorVersion. A value that cannot be parsed
 * maps to the same fallback as a missing one.
 */
using System;
using System.Collections.Immutable;
using System.Reflection;

namespace UiPath.StudioCommon.CustomEntities
{
    internal sealed class CodeGenerationMetadata
    {
        private readonly ImmutableDictionary<string, string> _data;

        /// <summary>
        /// new Version() is 0.0. This single instance is returned whenever the version is absent or
        /// unparsable, so callers can compare against it instead of checking for null.
        /// </summary>
        private static readonly Version NoVersion = new Version();

        public CodeGenerationMetadata(Assembly a)
        {
            // ToImmutableDictionary throws on duplicate keys, so two metadata attributes with the
            // same key make this constructor throw.
            this._data = a.GetCustomAttributes<AssemblyMetadataAttribute>().ToImmutableDictionary((AssemblyMetadataAttribute x) => x.Key, (AssemblyMetadataAttribute x) => x.Value);
        }

        public Version GeneratorVersion
        {
            get
            {
                if (!this._data.TryGetValue("Version", out string value))
                {
                    return CodeGenerationMetadata.NoVersion;
                }
                // For example, "1.2.3" parses to 1.2.3, while "v1" fails and yields NoVersion.
                if (!Version.TryParse(value, out Version result))
                {
                    return CodeGenerationMetadata.NoVersion;
                }
                return result;
            }
        }

        public string GenerationKind
        {
            get
            {
                if (!this._data.TryGetValue("GenerationKind", out string value))
                {
                    return null;
                }
                return value;
            }
        }

        public int Id
        {
            get
            {
                if (!this._data.TryGetValue("Id", out string value))
                {
                    return 0;
                }
                // "42" gives 42. Both "abc" and a missing key give 0, so a 0 result does not show
                // whether an id was present.
                if (!int.TryParse(value, out int result))
                {
                    return 0;
                }
                return result;
            }
        }

        public string IdRef
        {
            get
            {
                if (!this._data.TryGetValue("IdRef", out string value))
                {
                    return null;
                }
                return value;
            }
        }

        public string Hash
        {
            get
            {
                if (!this._data.TryGetValue("Hash", out string value))
                {
                    return null;
                }
                return value;
            }
        }

        public string Schema
        {
            get
            {
                if (!this._data.TryGetValue("Schema", out string value))
                {
                    return null;
                }
                return value;
            }
        }
    }
}
