using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace System.Activities.ViewModels.Interfaces;

// NOTE: Do not abuse with inheritance or provide any interfaces on models!
public interface IValidator<TTypeToValidate>
{
    /// <summary>
    /// Returns every validation result for the value.
    /// </summary>
    IEnumerable<ValidationResult> Validate(TTypeToValidate value);
}
