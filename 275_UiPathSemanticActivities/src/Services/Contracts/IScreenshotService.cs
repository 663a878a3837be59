using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models.ActivityActions;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Takes the screenshot of a node.
    /// </summary>
    internal interface IScreenshotService
    {
        Task<ITakeScreenshotResult> TakeScreenshotAsync(IUiNodeX node, bool isBrowser, bool hideTopMostAppWindows);
    }
}
