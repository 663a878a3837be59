using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The workflow domain's open designers by their unique ids; a new one comes from the designer
    /// factory, empty until it loads a workflow.
    /// </summary>
    internal class DesignerRepository : IDesignerRepository
    {
        private readonly Func<IWorkflowDesigner> _designerFactory;
        private readonly ConcurrentDictionary<string, IWorkflowDesigner> _designers = new ConcurrentDictionary<string, IWorkflowDesigner>();

        public DesignerRepository(Func<IWorkflowDesigner> designerFactory)
        {
            _designerFactory = designerFactory;
        }

        public string AddDesignerWrapper()
        {
            var designer = _designerFactory();
            _designers[designer.UniqueId] = designer;
            return designer.UniqueId;
        }

        /// <summary>Throws KeyNotFoundException for an id that names no open designer.</summary>
        public IWorkflowDesigner GetDesigner(string designerId)
        {
            return TryGetDesigner(designerId) ?? throw new KeyNotFoundException(designerId);
        }

        public IWorkflowDesigner TryGetDesigner(string designerId)
        {
            return designerId != null && _designers.TryGetValue(designerId, out var designer) ? designer : null;
        }

        /// <summary>The designer showing that file (paths compared case aside), or null.</summary>
        public IWorkflowDesigner GetDesignerByFilePath(string filePath)
        {
            return string.IsNullOrEmpty(filePath)
                ? null
                : _designers.Values.FirstOrDefault(d => string.Equals(d.FilePath, filePath, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<IWorkflowDesigner> GetAllDesigners() => _designers.Values.ToList();

        public void Remove(string designerId)
        {
            if (designerId != null)
            {
                _designers.TryRemove(designerId, out _);
            }
        }
    }
}
