/*
 * Requires a search-by-labels request to name a project and to carry at least one label, and each
 * missing part reports its own error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public sealed class SearchObjectByLabelsRequestModelValidator: AbstractValidator<SearchObjectByLabelsRequestModel>
    {
        public SearchObjectByLabelsRequestModelValidator()
        {
            RuleFor(x => x.ProjectId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_SearchByLabel_ProjectIdMissing);

            // NotEmpty on a collection fails when the labels are null or hold no entries.
            RuleFor(x => x.Labels)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_SearchByLabel_LabelMissing);
        }
    }
}
