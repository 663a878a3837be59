/*
 * Adds optional active, requested-access and admin filters, read from lowercase query keys, to the
 * shared paging, sorting and search request.
 */
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels
{
    /// <summary>
    ///      Represents the get records request for a user
    /// </summary>
    public class UserRequestModel : PagingSortingSearchRequestModel
    {
        /// <summary>
        /// Each filter stays null when its key is absent from the query string.
        /// </summary>
        [FromQuery(Name = "isactive")]
        public bool? IsActive { get; set; }

        [FromQuery(Name = "hasrequestedaccess")]
        public bool? HasRequestedAccess { get; set; }

        [FromQuery(Name = "isadmin")]
        public bool? IsAdmin { get; set; }
    }
}
