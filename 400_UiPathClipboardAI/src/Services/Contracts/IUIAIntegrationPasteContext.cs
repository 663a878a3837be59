/*
 * Read-only paste settings: an optional application node, the row to paste as an int, the mapper
 * behavior, and whether all rows can be pasted.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUIAIntegrationPasteContext
    {
        IUiNodeX? ApplicationNode { get; }

        int RowToPaste { get; }

        PasteOperationMapperBehavior MapperBehavior { get; }

        bool CanPasteAllRows { get; }
    }
}
