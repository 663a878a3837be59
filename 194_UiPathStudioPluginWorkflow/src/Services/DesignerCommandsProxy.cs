/*
 * Exposes copy, cut, paste, undo and help commands by forwarding each query and each execution to
 * the inner service. It also re-raises the inner service's CanEditChanged event as this proxy's
 * own. While no inner service is present, every Can query returns false and every Execute call
 * does nothing, so callers get a disabled state rather than an exception. The event relay is
 * attached after connection and removed before disconnection.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    #region Designer Commands
    internal class DesignerCommandsProxy : MarshalByRefServiceProxyBase<IDesignerCommandsService>, IDesignerCommandsService
    {
        public DesignerCommandsProxy(IAppDomainController appDomainController)
            : base(appDomainController)
        {
        }

        public event EventHandler CanEditChanged;

        public bool CanCopy()
        {
            return InnerService?.CanCopy() ?? false;
        }

        public bool CanCut()
        {
            return InnerService?.CanCut() ?? false;
        }

        public bool CanPaste()
        {
            return InnerService?.CanPaste() ?? false;
        }

        public bool CanUndo()
        {
            return InnerService?.CanUndo() ?? false;
        }

        public void CopyExecute()
        {
            InnerService?.CopyExecute();
        }

        public void CutExecute()
        {
            InnerService?.CutExecute();
        }

        public void PasteExecute()
        {
            InnerService?.PasteExecute();
        }

        public void UndoExecute()
        {
            InnerService?.UndoExecute();
        }

        public bool CanOpenHelp()
        {
            return InnerService?.CanOpenHelp() ?? false;
        }

        public void OpenHelpExecute()
        {
            InnerService?.OpenHelpExecute();
        }

        protected override void OnAfterConnectToInnerService()
        {
            InnerService.CanEditChanged += OtherDomainInnerServiceCanEditChanged;
        }

        protected override void OnBeforeDisconnectFromInnerService()
        {
            InnerService.CanEditChanged -= OtherDomainInnerServiceCanEditChanged;
        }

        /// <summary>
        /// Handlers receive this proxy as sender and a null EventArgs rather than the inner
        /// service's arguments, so they must not read e.
        /// </summary>
        void OtherDomainInnerServiceCanEditChanged(object sender, EventArgs e)
        {
            this.CanEditChanged?.Invoke(this, null);
        }
    }
    #endregion
}
