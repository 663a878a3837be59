using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "ApplicationConfiguration" section: limits on what one request may carry.
/// </summary>
public class ApplicationConfiguration
{
    /// <summary>
    /// Most assertions sent in one bulk request; larger sets are sent in batches of this size.
    /// </summary>
    public int MaxAssertionCountPerRequest { get; set; }

    /// <summary>
    /// Most objects (ids, labels) that one bulk request may name.
    /// </summary>
    public int MaxObjectCountPerRequest { get; set; }

    /// <summary>
    /// Most items (labels, ids) that one object of a request may carry.
    /// </summary>
    public int MaxItemCountPerObject { get; set; }

    /// <summary>
    /// Objects read per page when an export to Excel is built.
    /// </summary>
    public int MaxDownloadExcelObjectPerPage { get; set; }

    /// <summary>
    /// Time zone that a project gets when its settings are created.
    /// </summary>
    public string DefaultProjectTimeZone { get; set; }

    /// <summary>
    /// Refuses a bulk request that names nothing (<paramref name="noneSpecifiedMessage"/>) or more
    /// than <see cref="MaxObjectCountPerRequest"/> objects (<paramref name="maxCountMessage"/>,
    /// formatted with the limit).
    /// </summary>
    public void ValidateBulkOperation<T>(IEnumerable<T> items, string noneSpecifiedMessage, string maxCountMessage)
    {
        var count = items?.Count() ?? 0;
        if (count == 0)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, noneSpecifiedMessage);
        }

        if (count > MaxObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError,
                maxCountMessage == null ? null : string.Format(maxCountMessage, MaxObjectCountPerRequest));
        }
    }
}
