/*
 * Fulfils the cloud resources UI contract for the console host; Initialize does nothing.
 */
using System;
using System.Windows;
using UiPath.Studio.Orchestrator.Cloud.Services;

namespace UiPath.Studio.CommandLine.NoOpImplementations
{
    public class CloudResourcesUiServiceNoOp : ICloudResourcesUiService
    {
        public event EventHandler<IDataObject> DragStarted;
        
        public void Initialize()
        {
        }
    }
}
