/*
 * Validates requests that list test case logs only through the shared paging and sorting rules,
 * which Include merges into this validator.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class TestCaseLogsRequestModelValidator : AbstractValidator<TestCaseLogsRequestModel>
    {
        public TestCaseLogsRequestModelValidator()
        {
            Include(new PagingSortingValidator());
        }
    }
}
