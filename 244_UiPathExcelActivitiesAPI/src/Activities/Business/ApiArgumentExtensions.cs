using System;
using System.Net;
using System.Security;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Windows.Business;

namespace UiPath.Excel.Activities.API.Activities.Business;

/// <summary>
/// The checks and conversions that the API's operations run on their arguments before the activities' business code.
/// </summary>
internal static class ApiArgumentExtensions
{
    /// <summary>
    /// The reference seen as another range type; a hard cast.
    /// </summary>
    public static T As<T>(this IReadRangeRef range) where T : IReadRangeRef => (T)range;

    /// <summary>
    /// Throws for a null reference or one that is no longer attached to an open workbook.
    /// </summary>
    public static void CheckParams(this IReadRangeRef range) => SelectRangeX.CheckParams(range);

    /// <summary>
    /// The plain text of a secure string; null for none, unless <paramref name="throwIfNull"/> is set.
    /// </summary>
    public static string GetString(this SecureString value, bool throwIfNull)
    {
        if (value == null)
        {
            return throwIfNull ? throw new ArgumentNullException(nameof(value)) : null;
        }

        return new NetworkCredential(string.Empty, value).Password;
    }
}
