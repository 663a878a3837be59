using System.Linq;
using FluentValidation;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class CreateObjectFilterRequestValidator : AbstractValidator<CreateObjectFilterRequest>
    {
        public CreateObjectFilterRequestValidator()
        {
            RuleFor(x => x.FilterType).NotEmpty().WithMessage(ErrorCodes.Validation_ObjectFilter_Type_Missing);
            // The expression must be an array; it is converted to a string array, and the rule fails if any entry is
            // null, empty or whitespace.
            RuleFor(x => x.FilterExpression)
                .Must(filterExpression => filterExpression is JArray array && !array.ToObject<string[]>().Any(t => t.IsNullOrWhiteSpace()))
                .WithMessage(ErrorCodes.Validation_ObjectFilter_Label_Invalid);
        }
    }
}
