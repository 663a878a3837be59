/*
 * Exposes the active document's errors and their count, with events for a change of active
 * document and for added or removed errors, each carrying the affected errors.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces
{
    internal interface IActiveDocumentErrorService
    {
        IEnumerable<ErrorSource> GetErrors();
        int ErrorsCount { get; }
        event EventHandler ActiveDocumentChanged;
        event EventHandler<IEnumerable<ErrorSource>> ErrorsAdded;
        event EventHandler<IEnumerable<ErrorSource>> ErrorsRemoved;
    }
}
