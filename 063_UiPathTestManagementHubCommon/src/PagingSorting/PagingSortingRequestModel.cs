/*
 * Offset-based paging and sorting query parameters bound from orderby, top and skip, with a
 * validator that checks the order string against a shared pattern and bounds the numbers.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Text.Json.Serialization;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.PagingSorting
{
    public class PagingSortingRequestModel
    {
        public PagingSortingRequestModel()
        {

        }

        public const int DefaultPageSize = 12;
       
        private string _orderBy;

        [FromQuery(Name = "orderby")]
        public string OrderBy
        {
            get => _orderBy;
            // Trimming on set means every later read sees the value without surrounding
            // whitespace; null stays null.
            set => _orderBy = value?.Trim();
        }

        /// <summary>
        /// Replaces every case-insensitive occurrence, including inside longer names: replacing
        /// name with title in "fullName asc" gives "fulltitle asc".
        /// </summary>
        public void TransformOrderByKey(string columnToReplace, string newColumn)
        {
            if (!string.IsNullOrWhiteSpace(this._orderBy))
            {
                _orderBy = this._orderBy.Replace(columnToReplace, newColumn, StringComparison.OrdinalIgnoreCase);
            }
        }

        [FromQuery(Name = "top")]
        public int Top { get; set; } = DefaultPageSize;

        [FromQuery(Name = "skip")]
        public int Skip { get; set; } = 0;
    }

    public class PagingSortingValidator : AbstractValidator<PagingSortingRequestModel>
    {
        public PagingSortingValidator()
        {
            // Matches passes a null OrderBy, so omitting orderby is valid; Top must be 1 to 100
            // and Skip zero or more.
            RuleFor(x => x.OrderBy).Matches(SortingConstants.SortingRegex)
                .WithMessage(ErrorCodes.Validation_Common_OrderBy_Bad_Format);
            RuleFor(x => x.Top).GreaterThan(0)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Null);
            RuleFor(x => x.Top).LessThanOrEqualTo(100)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Greater_Than_100);
            RuleFor(x => x.Skip).GreaterThanOrEqualTo(0)
                .WithMessage(ErrorCodes.Validation_Common_Page_Cannot_Be_Null);
        }
    }
}
