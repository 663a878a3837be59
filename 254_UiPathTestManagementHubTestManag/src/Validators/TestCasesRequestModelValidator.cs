/*
 * Validates requests that list test cases: at most one of the requirement ID and the test set ID
 * may be given, and the shared paging and sorting rules also apply.
 */
using FluentValidation;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public sealed class TestCasesRequestModelValidator : AbstractValidator<TestCasesRequestModel>
    {
        public TestCasesRequestModelValidator()
        {
            // The rule targets the whole model so that one check can compare both ID properties.
            RuleFor(c => c)
                .Must(CheckPresenceOfExactlyOneOfIds)
                .WithMessage(ErrorCodes.Validation_TestManagement_TestCase_ExactlyOneIdCanBePresent);

            Include(new PagingSortingValidator());
        }

        private bool CheckPresenceOfExactlyOneOfIds(TestCasesRequestModel testCasesRequestModel)
        {
            var allIds = new List<object>
            {
                testCasesRequestModel.RequirementId,
                testCasesRequestModel.TestSetId
            };

            // Passes when zero or one ID is non-null. With neither set it passes, with only
            // TestSetId set it passes, and with both set it fails.
            return allIds.Count(c => c != null) <= 1;
        }
    }
}
