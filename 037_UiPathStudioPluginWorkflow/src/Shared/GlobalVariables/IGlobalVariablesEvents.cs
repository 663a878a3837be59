/*
 * Exposes one event, with plain EventArgs, that subscribers watch for changes to global variables.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables
{
    public interface IGlobalVariablesEvents
    {
        public event EventHandler GlobalVariablesChanged;
    }
}
