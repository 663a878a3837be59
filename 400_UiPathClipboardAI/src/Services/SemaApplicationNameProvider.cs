/*
 * Reports the product name from the file version resource of the assembly that contains this
 * class.
 */
using System.Diagnostics;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class SemaApplicationNameProvider : IApplicationNameProvider
{
    public string Name => FileVersionInfo.GetVersionInfo(typeof(SemaApplicationNameProvider).Assembly.Location).ProductName;
}
