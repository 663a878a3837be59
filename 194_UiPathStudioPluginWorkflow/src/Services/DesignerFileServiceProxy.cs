/*
 * Forwards designer file operations to the inner service: creating, loading, saving, snapshotting,
 * closing, renaming, sanitizing and fast-save checks. It also relays the inner service's
 * DesignerChanged and BreakpointsChanged events to local subscribers. Relay handlers are attached
 * after the base class connects the inner service and detached before it disconnects. Both events
 * are re-raised with this proxy as sender and the original arguments. Every call here dereferences
 * InnerService without a null check, so calls must only be made while connected.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Shared.Events;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    #region Designer File Files
    internal class DesignerFileServiceProxy : MarshalByRefServiceProxyBase<IDesignerFileService>, IDesignerFileService
    {
        public DesignerFileServiceProxy(IAppDomainController appDomainController) : base(appDomainController)
        {
        }

        public event System.EventHandler<WorkflowEventArgs> DesignerChanged;

        public event System.EventHandler<DocumentBreakpointsChangedEventArgs> BreakpointsChanged;

        public bool CreateNew(string fileName, string workflowName, string xamlContent, bool setClassName = false)
        {
            // setClassName defaults to false and is passed through unchanged, along with the file
            // name, workflow name and XAML content.
            return this.InnerService.CreateNew(fileName, workflowName, xamlContent, setClassName);
        }

        public string Load(string fileName)
        {
            return this.InnerService.Load(fileName);
        }

        public void Save(string fileName, string workflowId)
        {
            this.InnerService.Save(fileName, workflowId);
        }

        public void SaveSnapshot(string fileName, string workflowId)
        {
            this.InnerService.SaveSnapshot(fileName, workflowId);
        }

        public void CloseDesigner(string workflowId)
        {
            this.InnerService.CloseDesigner(workflowId);
        }

        protected override void OnAfterConnectToInnerService()
        {
            this.InnerService.DesignerChanged += this.OtherDomainInnerServiceDesignerChanged;
            this.InnerService.BreakpointsChanged += OtherDomainInnerServiceBreakpointsChanged;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            this.InnerService.DesignerChanged -= this.OtherDomainInnerServiceDesignerChanged;
            this.InnerService.BreakpointsChanged -= OtherDomainInnerServiceBreakpointsChanged;
        }

        void OtherDomainInnerServiceDesignerChanged(object sender, WorkflowEventArgs e)
        {
            // The relay goes through SafeInvoke, and the null-conditional skips it when nobody has
            // subscribed.
            DesignerChanged?.SafeInvoke(this, e);
        }

        void OtherDomainInnerServiceBreakpointsChanged(object sender, DocumentBreakpointsChangedEventArgs e)
        {
            BreakpointsChanged?.SafeInvoke(this, e);
        }

        public void UpdateFileName(string oldFilePath, string newFilePath)
        {
            // Both paths are handed to the inner service exactly as given; no normalization
            // happens here.
            this.InnerService.UpdateFileName(oldFilePath, newFilePath);
        }

        public void Sanitize(string designerId)
        {
            this.InnerService.Sanitize(designerId);
        }

        public bool CanFastSave(string designerId)
        {
            return this.InnerService.CanFastSave(designerId);
        }
    }
    #endregion
}
