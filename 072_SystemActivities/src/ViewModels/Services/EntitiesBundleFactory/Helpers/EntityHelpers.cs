/*
 * Turns raw JSON names into entity metadata: one method rewrites a name into a C# identifier by
 * hex-encoding disallowed characters, the other builds the attributes that tie a generated
 * property back to its original JSON name.
 */
using System.Activities.DesignViewModels;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text;
using Newtonsoft.Json;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.Helpers
{
    internal static class EntityHelpers
    {
        internal static string EnsureValidCSharpIdentifier(string identifier)
        {
            // Capacity is 1.5 times the length, at least 200; an empty name throws at span[0].
            StringBuilder builder = new(Math.Max((int)(identifier.Length * 1.5), 200));

            ReadOnlySpan<char> span = identifier.AsSpan();
            if (char.IsLetter(span[0]))
            {
                builder.Append(span[0]);
            }
            else
            {
                // Any non-letter start, even '_' or a digit, becomes its hex code wrapped in
                // underscores, e.g. '1' gives "_31_".
                builder.Append($"_{(int)span[0]:X}_");
            }

            ReadOnlySpan<char> slice = span[1..];
            for (int i = 0; i < slice.Length; i++)
            {
                char c = slice[i];

                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    builder.Append(c);
                }
                else
                {
                    // Later characters keep digits and '_'; anything else is hex-encoded, so "a-b"
                    // becomes "a_2D_b".
                    string cVal = $"_{(int)c:X}_";
                    builder.Append(cVal);
                }
            }

            return builder.ToString();
        }

        internal static IReadOnlyList<EntityAttribute> AddPropertyAttributes(string originalEntityName, bool isRequired = false)
        {
            EntityAttribute jsonPropertyAttribute = new(typeof(JsonPropertyAttribute))
            {
                ConstructorArguments = new[] { new EntityAttributeArgumentValue(originalEntityName) }
            };

            EntityAttribute descriptionAttribute = new(typeof(DisplayNameAttribute))
            {
                ConstructorArguments = new[] { new EntityAttributeArgumentValue(originalEntityName) }
            };

            // JsonProperty binds the original JSON name and DisplayName shows it; Required is
            // appended only on request.
            if (!isRequired)
            {
                return new[]
                {
                    jsonPropertyAttribute, descriptionAttribute
                };
            }

            EntityAttribute requireAttribute = new(typeof(RequiredAttribute));
            return new[]
            {
                jsonPropertyAttribute, descriptionAttribute, requireAttribute
            };
        }
    }
}
