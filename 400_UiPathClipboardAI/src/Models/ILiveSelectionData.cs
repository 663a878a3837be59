/*
 * A live selection's UI node, a readiness flag and a display text getter.
 */
using UiPath.UIAutomationNext.Activities.Design;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Models;

internal interface ILiveSelectionData
{
    IUiNodeX Node { get; }

    bool IsReadyToUse { get; }

    string GetDisplayInformation();
}
