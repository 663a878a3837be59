/*
 * Validates requests that list test executions: a test set ID or a project ID must be present, and
 * the shared paging and sorting rules also run.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public sealed class TestExecutionsRequestModelValidator : AbstractValidator<TestExecutionsRequestModel>
    {
        public TestExecutionsRequestModelValidator()
        {
            RuleFor(c => c)
                .Must(CheckPresenceOfId)
                .WithMessage(ErrorCodes.Validation_TestManagement_TestExecution_Id_Cannot_Be_Empty);

            Include(new PagingSortingValidator());
        }

        private static bool CheckPresenceOfId(TestExecutionsRequestModel requestModel)
        {
            // Passes when either ID is non-null, including when both are set, and fails only when
            // both are null.
            return requestModel.TestSetId != null || requestModel.ProjectId != null;
        }
    }
}
