using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.QueryFilters
{
    /// <summary>
    /// The sorting options used to sort a set of results
    /// </summary>
    public class SortOptionsDto<TEntity> : IValidatableObject
    {
        /// <summary>
        /// Indicates which field of the resource will be used in the sorting 
        /// </summary>
        public string SortBy { get; set; }

        /// <summary>
        /// Indicates if the resource will be sorted ascending or descending
        /// </summary>
        public SortOrderDto SortOrder { get; set; }

        /// <summary>
        /// Checks that SortBy names a public property of TEntity. For example, a SortBy of "Foo" on
        /// UserDto fails and the error lists every valid property name.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // An empty or whitespace SortBy is valid, so callers can fall back to a default sort.
            if (!string.IsNullOrWhiteSpace(SortBy))
            {
                var type = typeof(TEntity);
                // GetProperty is case-sensitive, so "legacyid" does not match LegacyId.
                var property = type.GetProperty(SortBy);

                if (property == null)
                {
                    var properties = string.Join(",", type.GetProperties().Select(p => p.Name));
                    var errorMessage = $"SortBy has an invalid value. Valid values are {properties}.";
                    var result = new ValidationResult(errorMessage, new[] { nameof(SortBy) });
                    return new[] { result };
                }
            }

            return new[] { ValidationResult.Success };
        }
    }
}
