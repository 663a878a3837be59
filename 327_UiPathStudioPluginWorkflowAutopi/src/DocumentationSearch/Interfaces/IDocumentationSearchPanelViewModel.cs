/*
 * View model for a documentation search panel, with a settable visibility flag and disposal.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces;

internal interface IDocumentationSearchPanelViewModel : IDisposable
{
    bool IsVisible { get; set; }
}
