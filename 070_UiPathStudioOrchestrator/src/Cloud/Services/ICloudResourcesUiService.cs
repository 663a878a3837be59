/*
 * UI service contract with initialization and a drag-start event carrying WPF data.
 */
using System;
using System.Windows;

namespace UiPath.Studio.Orchestrator.Cloud.Services
{
    public interface ICloudResourcesUiService
    {
        event EventHandler<IDataObject> DragStarted;

        void Initialize();
    }
}
