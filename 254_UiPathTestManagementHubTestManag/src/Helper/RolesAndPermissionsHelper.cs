/*
 * Two static helpers for permission lists: a case-insensitive prefix match, and a reflection-based
 * sort of permission DTOs driven by a "Property direction" clause, where a "User:" prefix sorts by
 * a property of the nested user instead.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Helper
{
    public static class RolesAndPermissionsHelper
    {
        public static bool IsSearchStartingWith(string text, string search)
        {
            // Null or empty text never matches, even when search is empty. Non-empty text with an
            // empty search does match, because StartsWith("") is true.
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            else
            {
                return text.StartsWith(search, System.StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public static List<T> SortResponse<T>(string orderbyClause, List<T> permissionDtoList) where T : PermissionBaseDto
        {
            // The clause must split into exactly two tokens, such as "Name desc" or "User:<Prop>
            // asc". Any other shape, including a double space, returns the list unchanged.
            var order = orderbyClause.Split(" ");

            if (order.Length != 2) return permissionDtoList;

            var property = order[0];
            var type = order[1];
            // Any direction other than OrderDesc, compared ignoring case, sorts ascending.
            var descOrder = type.Equals(SortingConstants.OrderDesc, System.StringComparison.OrdinalIgnoreCase);

            // The prefix check is case-sensitive. Split(":").Last() turns "User:Name" into "Name",
            // which is then looked up on DirectoryUserDto.
            if (property.StartsWith("User:"))
            {
                property = property.Split(":").Last();
                if (typeof(DirectoryUserDto).GetProperty(property) == null) return permissionDtoList;
                permissionDtoList = descOrder ? permissionDtoList.OrderByDescending(s => s.User.GetType().GetProperty(property).GetValue(s.User)).ToList() : permissionDtoList.OrderBy(s => s.User.GetType().GetProperty(property).GetValue(s.User)).ToList();
            }
            else
            {
                // An unknown property name returns the list unsorted instead of throwing.
                if (typeof(TenantPermissionDto).GetProperty(property) == null) return permissionDtoList;
                // LINQ ordering is stable, so items with equal keys keep their input order; the
                // result is a new list.
                permissionDtoList = descOrder ? permissionDtoList.OrderByDescending(s => s.GetType().GetProperty(property).GetValue(s)).ToList() : permissionDtoList.OrderBy(s => s.GetType().GetProperty(property).GetValue(s)).ToList();
            }

            return permissionDtoList;
        }
    }
}
