/*
 * Validates a search request's token after trimming. A null, blank or whitespace-only token fails
 * with the blank error, and only a non-blank token is then checked against the configured minimum
 * length.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Search.Validators;

public class SearchRequestValidator : AbstractValidator<SearchRequest>
{
    public SearchRequestValidator(IOptions<SearchConfiguration> searchConfiguration)
    {
        Transform(x => x.SearchToken, x => x?.Trim())
            .NotEmpty().WithMessage(ErrorCodes.Validation_Search_SearchToken_Cannot_Be_Blank)
                .DependentRules(() =>
                {
                    // The minimum comes from configuration and is also formatted into the message;
                    // for example, with a minimum of 3, "  ab " trims to "ab" and fails as too
                    // short.
                    Transform(x => x.SearchToken, x => x?.Trim())
                        .MinimumLength(searchConfiguration.Value.SearchTokenMinLength)
                            .WithMessage(string.Format(ErrorCodes.Validation_Search_SearchToken_Too_Short, searchConfiguration.Value.SearchTokenMinLength));
                });
    }
}
