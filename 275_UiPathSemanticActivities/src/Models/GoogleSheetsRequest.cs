/*
 * An immutable request to run an Operation on a spreadsheet reached through a node and URL.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal record GoogleSheetsRequest
    {
        public IUiNodeX Node { get; init; }
        public string Url { get; init; }
        public Operation Operation { get; init; }
    }
}
