/*
 * Creates, loads, saves and closes workflow designers held in a designer repository, runs designer
 * work through the dispatcher, and re-raises designer and breakpoint events as its own. Load
 * replaces any designer already open for the same file and subscribes to the new designer's change
 * and breakpoint events. It returns the designer's unique id, which callers then pass to Save,
 * SaveSnapshot, Sanitize, CanFastSave and CloseDesigner. CloseDesigner and Dispose unhook those
 * same handlers, so the service stops relaying events from designers it no longer tracks.
 * UpdateFileName keeps the stored file paths of open designers in line after a file or folder
 * rename.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// This service executes FileService functionality on the Studio application domain.
    /// </summary>
    class DesignerFileService : MarshalByRefServiceBase, IDesignerFileService
    {
        private readonly IDesignerRepository _workflowRepository;
        private readonly IDispatcherService _dispatcherService;
        private readonly IFileSystem _fileSystem;

        public event EventHandler<WorkflowEventArgs> DesignerChanged;
        public event EventHandler<DocumentBreakpointsChangedEventArgs> BreakpointsChanged;

        public DesignerFileService(IDesignerRepository workflowRepository, IDispatcherService dispatcherService, IFileSystem fileSystem)
        {
            _workflowRepository = workflowRepository;
            _dispatcherService = dispatcherService;
            _fileSystem = fileSystem;
        }

        public bool CreateNew(string fileName, string workflowName, string xamlContent, bool setClassName = true)
        {
            if (xamlContent == null)
            {
                return false;
            }

            try
            {
                var updatedXamlWorkflow = xamlContent;
                if (setClassName)
                {
                    // The XAML is used as a format template with the class name as argument {0},
                    // so any literal braces in it must be doubled; a malformed template throws
                    // FormatException, which the catch below turns into a false result.
                    updatedXamlWorkflow = string.Format(xamlContent, workflowName.ToValidClassName());
                }

                _fileSystem.File.WriteAllText(fileName, updatedXamlWorkflow);

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                return false;
            }
        }

        public string Load(string fileName)
        {
            var finalDesignerId = string.Empty;
            // Designer work runs through the dispatcher, and the id returned is whatever the
            // callback stored in finalDesignerId, or empty if the callback never got that far.
            _dispatcherService.Invoke(() =>
            {
                IWorkflowDesigner workflow = null;
                try
                {
                    //close any designer that is already open for the same file
                    workflow = _workflowRepository.GetDesignerByFilePath(fileName);
                    if (workflow != null)
                    {
                        CloseDesigner(workflow.UniqueId);
                    }

                    workflow = CreateDesigner();
                    // Subscribed before Load, so any change events raised while the file loads are
                    // already relayed through DesignerChanged.
                    workflow.WorkflowChanged += Wrapper_WorkflowChanged;

                    workflow.Load(fileName);

                    finalDesignerId = workflow.UniqueId;
                    var breakpointsService = ((IServiceContainer)workflow).GetService<IDocumentBreakpointsService>();
                    if (breakpointsService != null)
                    {
                        breakpointsService.BreakpointsChanged += BreakpointsService_BreakpointsChanged;
                    }
                }
                catch (Exception ex)
                {
                    // The designer most recently assigned is closed so a failed load does not
                    // leave a half-initialised designer in the repository; the exception is then
                    // rethrown to the caller.
                    if (workflow != null)
                    {
                        CloseDesigner(workflow.UniqueId);
                    }

                    ex.Trace();
                    throw;
                }
            });
            return finalDesignerId;
        }

        public void Sanitize(string designerId)
        {
            _workflowRepository.GetDesigner(designerId).Sanitize();
        }

        public bool CanFastSave(string designerId)
        {
            return _workflowRepository.GetDesigner(designerId).CanFastSave();
        }

        public void Save(string fileName, string workflowId)
        {
            try
            {
                // A fast save is tried first; any exception from it is logged as a warning and the
                // full Save is used instead, and failures of the full Save propagate.
                _dispatcherService.Invoke(() =>
                {
                    _workflowRepository.GetDesigner(workflowId).FastSave(fileName);
                });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning($"FastSave exception: {ex}");
                _dispatcherService.Invoke(() =>
                {
                    _workflowRepository.GetDesigner(workflowId).Save(fileName);
                });
            }

        }

        public void SaveSnapshot(string fileName, string workflowId)
        {
            _dispatcherService.Invoke(() =>
            {
                _workflowRepository.GetDesigner(workflowId).SaveSnapshot(fileName);
            });
        }

        public void CloseDesigner(string workflowId)
        {
            var workflow = _workflowRepository.GetDesigner(workflowId);
            // Handlers are removed before the designer leaves the repository, so it can no longer
            // raise DesignerChanged or BreakpointsChanged through this service.
            DetachEvents(workflow);

            _dispatcherService.Invoke(() =>
            {
                _workflowRepository.Remove(workflowId);
            });
        }

        private void DetachEvents(IWorkflowDesigner designer)
        {
            designer.WorkflowChanged -= Wrapper_WorkflowChanged;
            var breakpointsService = ((IServiceContainer)designer).GetService<IDocumentBreakpointsService>();
            if (breakpointsService != null)
            {
                breakpointsService.BreakpointsChanged -= BreakpointsService_BreakpointsChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This only unsubscribes; the designers stay in the repository.
                var workflowDesigners = _workflowRepository.GetAllDesigners();
                if (workflowDesigners.Any())
                {
                    foreach (var workflowDesigner in workflowDesigners)
                    {
                        DetachEvents(workflowDesigner);
                    }
                }
            }

            base.Dispose(disposing);
        }

        private IWorkflowDesigner CreateDesigner()
        {
            //add designer
            string entryId = _workflowRepository.AddDesignerWrapper();
            //return designer
            return _workflowRepository.GetDesigner(entryId);
        }

        private void Wrapper_WorkflowChanged(object sender, WorkflowEventArgs e)
        {
            // The sender is replaced by this service, so listeners see the service rather than the
            // individual designer.
            DesignerChanged?.SafeInvoke(this, e);
        }

        private void BreakpointsService_BreakpointsChanged(object sender, DocumentBreakpointsChangedEventArgs e)
        {
            BreakpointsChanged?.SafeInvoke(this, e);
        }

        public void UpdateFileName(string oldFilePath, string newFilePath)
        {
            // Matches designers whose file is the renamed path itself or lies beneath it, so
            // renaming a folder updates every open workflow inside it.
            foreach (var designer in _workflowRepository.GetAllDesigners().Where(d => oldFilePath.IsPathBaseOf(((IWorkflowDesignerCommon)d).FilePath) || oldFilePath.IsPathEqual(((IWorkflowDesignerCommon)d).FilePath)))
            {
                var d = (IWorkflowDesignerCommon)designer;
                // Replace substitutes every occurrence of the old path text; for example, renaming
                // C:\P\A to C:\P\B turns C:\P\A\Main.xaml into C:\P\B\Main.xaml.
                d.FilePath = d.FilePath.Replace(oldFilePath, newFilePath);
            }
        }
    }
}
