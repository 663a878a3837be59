/*
 * Holds the exportable resource items of a solution, starting with an empty list.
 */
using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

public class ExportableSolutionItems
{
    public IList<ExportableSolutionResourceItem> ExportableItems { get; set; } = new List<ExportableSolutionResourceItem>();
}
