/*
 * Parses a simple SCIM equality filter into its field and value, and yields two nulls when there
 * is nothing to parse.
 */
using System;
using System.Security.Claims;


namespace UiPath.IdentityServer.Directory.SCIM 
{
    public static class SCIMHelperMethods
    {
        public static void ParseFilter(string filter, out string filterField, out string filterValue)
        {
            if (filter == null)
            {
                filterField = filterValue = null;
                return;
            }

            // remove quote chars
            filter = filter.Replace("\"", string.Empty);

            // Splits at the first "eq" into at most two parts, so a value that contains eq stays
            // whole: displayName eq "Requests" gives displayName and Requests. Input without eq
            // gives one part and therefore two nulls.
            var parts = filter.Split(new[] { "eq" }, 2, StringSplitOptions.None);

            if (parts.Length == 2)
            {
                filterField = parts[0].Trim();
                filterValue = parts[1].Trim();
                return;
            }

            filterField = filterValue = null;
        }
    }
}
