/*
 * Limits a requirements filter to at most ten labels by checking the length of the label array.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class RequirementsFilterApiLabelsValidator : AbstractValidator<RequirementsFilterRequestModel>
    {
        public RequirementsFilterApiLabelsValidator()
        {
            // The limit 10 appears twice, in the rule and in the message format, so change both
            // together.
            RuleFor(x => x.Labels.Length)
                    .LessThanOrEqualTo(10)
                    .WithMessage(string.Format(ErrorCodes.Validation_Filters_Too_Many_Labels, 10)); ;
        }
    }
}
