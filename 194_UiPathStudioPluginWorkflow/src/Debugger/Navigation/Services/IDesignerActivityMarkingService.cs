using System;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    /// <summary>
    /// The marks that an open workflow's designer shows on its activities, by activity IdRef, and
    /// when they change or are cleared.
    /// </summary>
    public interface IDesignerActivityMarkingService
    {
        IReadOnlyDictionary<string, MarkedModelItem> MarkedModelItems { get; }

        event EventHandler<MarkedModelItem> ActivityMarkingChanged;

        event EventHandler ActivityMarkingCleared;
    }
}
