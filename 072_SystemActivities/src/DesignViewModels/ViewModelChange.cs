/*
 * Lists the changed properties of the element identified by IdRef, with optional validation
 * results.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Activities.Validation;

namespace System.Activities.DesignViewModels
{
    public record ViewModelChange(string IdRef, IReadOnlyList<string> Properties)
    {
        /// <summary>
        /// Omits ValidationResults from serialized JSON when it is null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ValidationResults? ValidationResults { get; set; }
    }
}
