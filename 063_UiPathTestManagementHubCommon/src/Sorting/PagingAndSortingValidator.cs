/*
 * Validates legacy paging and sorting requests by including every PagingValidator rule and
 * requiring SortQuery to match the old sorting pattern, reporting the common bad-format error code
 * otherwise.
 */
using System;
using FluentValidation;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Sorting;

[Obsolete("Deprecated. Should use the new paging function.")]
public class PagingAndSortingValidator : AbstractValidator<PagingAndSortingRequestModel>
{
    public PagingAndSortingValidator()
    {
        Include(new PagingValidator());

        RuleFor(x => x.SortQuery)
            .Matches(SortingConstants.OldSortingRegex)
            .WithMessage(ErrorCodes.Validation_Common_Query_Bad_Format);
    }
}
