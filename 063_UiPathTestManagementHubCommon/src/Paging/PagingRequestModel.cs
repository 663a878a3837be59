/*
 * Legacy page-number request defaulting to page 1 of 12 items, with a FluentValidation validator
 * bounding both values.
 */
using FluentValidation;
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Paging
{
    [Obsolete("Deprecated. Should use the new paging function.")]
    public class PagingRequestModel
    {
        /// <summary>
        /// Leaves the initializer defaults in place: page 1, size 12.
        /// </summary>
        public PagingRequestModel()
        {

        }

        public PagingRequestModel(int page, int pageSize)
        {
            Page = page;
            PageSize = pageSize;
        }

        public const int DefaultPage = 1;
        public const int DefaultPageSize = 12;

        [JsonProperty]
        public int Page { get; set; } = DefaultPage;
        [JsonProperty]
        public int PageSize { get; set; } = DefaultPageSize;
    }

    [Obsolete("Deprecated. Should use the new paging function.")]
    public class PagingValidator : AbstractValidator<PagingRequestModel>
    {
        public PagingValidator()
        {
            // Page must be at least 1, and PageSize from 1 to 100 inclusive, so 0 fails the first
            // PageSize rule and 101 the second. The cannot-be-null code is reused for zero or
            // negative values, since these ints are never null.
            RuleFor(x => x.Page).GreaterThan(0)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Null);
            RuleFor(x => x.PageSize).GreaterThan(0)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Null);
            RuleFor(x => x.PageSize).LessThanOrEqualTo(100)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Greater_Than_100);
        }
    }
}
