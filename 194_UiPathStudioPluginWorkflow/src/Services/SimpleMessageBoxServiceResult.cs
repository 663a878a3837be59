/*
 * Holds a nullable result value that only this class itself can set.
 */
using System.Windows;
using UiPath.AddIn.Wpf;
using UiPath.Studio.Plugin.Workflow.AddInFramework;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class SimpleMessageBoxServiceResult
    {
        public bool? Value { get; private set; }
    }
}
