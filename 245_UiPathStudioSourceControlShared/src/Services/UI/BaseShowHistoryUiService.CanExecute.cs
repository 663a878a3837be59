using System;
using UiPath.Studio.Shared;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public abstract partial class BaseShowHistoryUiService<TSourceControl>
    {
        /// <summary>
        /// History can be shown once the provider is initialized, for its whole repository (no
        /// path) or for an item that it holds. A failing check disables the command.
        /// </summary>
        protected virtual bool ShowHistoryCanExecute(string path)
        {
            try
            {
                return _sourceControl.IsInitialized() && (string.IsNullOrEmpty(path) || _sourceControl.ContainsItem(path));
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return false;
        }
    }
}
