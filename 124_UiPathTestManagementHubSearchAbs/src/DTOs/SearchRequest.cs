/*
 * Binds the "search" query-string parameter to a token that has its surrounding whitespace
 * trimmed.
 */
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.Search.Abstractions.DTOs
{
    public class SearchRequest
    {
        private string? _searchToken;

        [FromQuery(Name = "search")]
        public string SearchToken
        {
            get => _searchToken;
            // Null stays null, and an all-space value trims to an empty string.
            set => _searchToken = value?.Trim();
        }
    }
}
