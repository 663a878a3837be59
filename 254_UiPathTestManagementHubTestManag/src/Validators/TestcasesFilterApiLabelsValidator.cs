/*
 * Limits a test case filter to at most ten labels by checking the length of its label array.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class TestcasesFilterApiLabelsValidator : AbstractValidator<TestCasesFilterRequestModel>
    {
        public TestcasesFilterApiLabelsValidator()
        {
            // The limit 10 is formatted into the message separately from the rule, so keep the two
            // values in step.
            RuleFor(x => x.Labels.Length)
                .LessThanOrEqualTo(10)
                .WithMessage(string.Format(ErrorCodes.Validation_Filters_Too_Many_Labels, 10)); 
        }
    }
}
