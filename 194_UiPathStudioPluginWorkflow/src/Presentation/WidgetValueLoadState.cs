/*
 * Tracks one value load. BeginLoad sets IsLoading and clears HasLoadedValue until the returned
 * handle is disposed; MarkLoaded records success, which persists after loading ends.
 */
using System;
using UiPath.Studio.App.Dispose;

namespace UiPath.Studio.Plugin.Workflow.Presentation
{
    internal sealed class WidgetValueLoadState
    {
        public bool IsLoading { get; private set; }

        public bool HasLoadedValue { get; private set; }

        public IDisposable BeginLoad()
        {
            IsLoading = true;
            HasLoadedValue = false;
            return new DisposableAction(() => IsLoading = false);
        }

        public void MarkLoaded()
        {
            HasLoadedValue = true;
        }
    }
}
