/*
 * Adds a trimmed search text to the paging and sorting query model; its validator reuses the base
 * rules and adds none for search.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Text.Json.Serialization;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.Common.PagingSortingSearch
{
    public class PagingSortingSearchRequestModel : PagingSortingRequestModel
    {
        public PagingSortingSearchRequestModel()
        {
        }

        private string _search;

        [FromQuery(Name = "search")]
        public string Search
        {
            get => _search;
            set => _search = value?.Trim();
        }

    }

    public class PagingSortingSearchValidator : AbstractValidator<PagingSortingSearchRequestModel>
    {
        public PagingSortingSearchValidator()
        {
            // Include runs every PagingSortingValidator rule against this derived model, so the
            // limits change in one place.
            this.Include(new PagingSortingValidator());
        }
    }
}
