/*
 * Keeps execution trail marks per workflow file path and mirrors each change onto the designer
 * open for that path, if there is one. Paths are normalised with EnforcePrimaryDirectorySeparator
 * when trails are added. Lookup matches paths with IsPathEqual, while removal matches the key
 * exactly. Coverable activity ids are read separately, through the coverable activity reader.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    internal class ExecutionTrailService : MarshalByRefServiceBase, IExecutionTrailService
    {
        private readonly IDesignerRepository _workflowRepository;
        private readonly ICoverableActivityReader _coverableActivityReader;
        /// <summary>
        /// Maps each normalised workflow path to its trails, with at most one trail per
        /// ActivityIdRef. GetExecutionTrails returns this same dictionary, so callers see and share
        /// the live data.
        /// </summary>
        private readonly Dictionary<string, HashSet<ActivityExecutionTrail>> _executionTrailList;

        public ExecutionTrailService(IDesignerRepository workflowRepository, ICoverableActivityReader coverableActivityReader)
        {
            _executionTrailList = new Dictionary<string, HashSet<ActivityExecutionTrail>>();
            _workflowRepository = workflowRepository;
            _coverableActivityReader = coverableActivityReader;
        }

        public void AddExecutionTrail(ActivityExecutionTrail executionTrail)
        {
            // A null trail or a missing path is ignored without error.
            string workflowPath = executionTrail?.WorkflowPath?.EnforcePrimaryDirectorySeparator();
            if (string.IsNullOrEmpty(workflowPath))
            {
                return;
            }


            if (_executionTrailList.ContainsKey(workflowPath))
            {
                HashSet<ActivityExecutionTrail> hashSet = _executionTrailList[workflowPath];
                // Duplicates are found by ActivityIdRef, not by HashSet equality. If a ref marked
                // as an error is added again as finished, the stored trail's type changes to
                // finished and no second entry appears.
                if (!hashSet.Any(t => t.ActivityIdRef == executionTrail.ActivityIdRef))
                {
                    _executionTrailList[workflowPath].Add(executionTrail);
                }
                else
                {
                    hashSet.First(i => i.ActivityIdRef == executionTrail.ActivityIdRef).TrailType = executionTrail.TrailType;
                }
            }
            else
            {
                _executionTrailList.Add(workflowPath, new HashSet<ActivityExecutionTrail>() { executionTrail });
            }
            // The designer receives the incoming trail even when only an existing entry's type was
            // updated.
            GetDesigner(workflowPath)?.GetService<IDesignerExecutionTrailService>()?.AddExecutionTrail(executionTrail);
        }

        public IEnumerable<ActivityExecutionTrail> GetExecutionTrail(string workflowPath)
        {
            // The first key that IsPathEqual matches is used. With no match, an empty sequence is
            // returned.
            var path = _executionTrailList.Keys.FirstOrDefault((p) => p.IsPathEqual(workflowPath));
            if (!string.IsNullOrEmpty(path))
            {
                return _executionTrailList[path];
            }
            else
            {
                return Enumerable.Empty<ActivityExecutionTrail>();
            }
        }

        public Dictionary<string, HashSet<ActivityExecutionTrail>> GetExecutionTrails()
        {
            return _executionTrailList;
        }

        public void RemoveExecutionTrail(string workflowPath)
        {
            if (string.IsNullOrEmpty(workflowPath))
            {
                return;
            }
            // The key must match exactly, with no normalisation. The designer is cleared whether
            // or not the key existed.
            if (_executionTrailList.ContainsKey(workflowPath))
            {
                _executionTrailList.Remove(workflowPath);
            }
            GetDesigner(workflowPath)?.GetService<IDesignerExecutionTrailService>()?.ClearExecutionTrail();
        }

        /// <summary>
        /// Designers are cleared while the keys still exist, and the dictionary is emptied only
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            // remove execution Trails for all activities
            foreach (string workflowPath in _executionTrailList.Keys)
            {
                GetDesigner(workflowPath)?.GetService<IDesignerExecutionTrailService>()?.ClearExecutionTrail();
            }
            _executionTrailList.Clear();
        }

        private WorkflowHandling.IWorkflowDesigner GetDesigner(string workflowPath)
        {
            return _workflowRepository.GetDesignerByFilePath(workflowPath);
        }

        public List<string> GetCoverableActivityIds(string workflowPath)
        {
            return _coverableActivityReader.GetCoverableActivityIds(workflowPath).ToList();
        }
    }
}
