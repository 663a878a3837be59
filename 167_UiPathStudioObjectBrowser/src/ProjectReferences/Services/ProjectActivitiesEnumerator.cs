/*
 * Builds a tree of the current project's folders, workflows and activities that reference library
 * objects, and marks each node with how well its references resolve. GetProjectReferences fetches
 * the reference results and resolves the referenced object ids by walking each library source's
 * object tree, matching ids directly or through aliases. It also looks up display names for
 * supported content. It then creates folder nodes on demand, keyed by full path in a per-call
 * GetRequestContext that all helpers share, and attaches workflows that kept at least one
 * activity. Finally it prunes folders left empty and rolls statuses up from workflows to folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.Services.FindReferences;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services
{
    public class ProjectActivitiesEnumerator : IProjectActivitiesEnumerator
    {
        private readonly IFileSystem _fileSystem;

        private readonly IFindObjectReferencesService _findReferencesService;

        private readonly IObjectBrowserShellService _objectBrowserService;

        private readonly IProjectService _projectService;

        public ProjectActivitiesEnumerator(
            IFindObjectReferencesService findReferencesService,
            IFileSystem fileSystem,
            IProjectService projectService,
            IObjectBrowserShellService objectBrowserService)
        {
            _findReferencesService = findReferencesService;
            _fileSystem = fileSystem;
            _projectService = projectService;
            _objectBrowserService = objectBrowserService;
        }

        /// <inheritdoc />
        public bool IsAvailable => _findReferencesService.IsAvailable;

        /// <inheritdoc />
        public async Task<ProjectNodeModel> GetProjectReferences(CancellationToken ct)
        {
            // A default-constructed argument object is passed, and each key of the result is later
            // combined with the project directory, so keys are read as workflow paths relative to
            // that directory.
            var dict = await _findReferencesService.FindReferencesAsync(
                        new FindObjectReferencesArgs(),
                        ct);

            var librarySources = _objectBrowserService.GetLibrarySources();
            // Each referenced object id is kept once, so ResolveObjects can test membership
            // cheaply while walking the library trees.
            var objects = dict
                          .Values
                          .SelectMany(s => s)
                          .Select(s => s.ObjectReference.ObjectId)
                          .Distinct()
                          .ToHashSet();

            var resolvedObjects = await ResolveObjects(librarySources, objects, ct);

            // Only references that declare supported content contribute names; a name with no
            // display name is left out of the map and is later shown raw by GetContentName.
            var resolvedContentNames = ResolveContentNames(dict.Values
                    .SelectMany(s => s)
                    .Where(s => s.ObjectReference.SupportedContent != null)
                    .SelectMany(s => s.ObjectReference.SupportedContent).Distinct().ToList());

            var projectDir = _projectService.CurrentProject.Directory ;
            var context = new GetRequestContext
            {
                Objects = resolvedObjects,
                ProjectDir = projectDir,
                ContentDisplayNames = resolvedContentNames
            };

            var projectNode = new ProjectNodeModel
            {
                Name = _projectService.CurrentProject.DisplayName,
                Workflows = new List<WorkflowNodeModel>(1),
                Folders = new List<FolderNodeModel>(0)
            };

            // add project node to Folders for backtracking
            context.Folders = new Dictionary<string, FolderNodeModel>();
            // Seeding the project directory ends the upward recursion in GetDirectoryModel, so
            // each workflow's folder chain stops at the project node.
            context.Folders[projectDir] = projectNode;
            // Workflows are processed sorted by relative path, which fixes the order in which
            // folders and workflows are appended to their parents.
            dict.OrderBy(p => p.Key).ForEach(pair => CreateWorkflowNode(pair, context));

            // ignore project folder (Folders[0])
            RemoveEmptyDirectories(projectNode, context);
            // Statuses roll up only after pruning, so removed folders do not count toward their
            // parents.
            UpdateFolderStatus(projectNode);
            return projectNode;
        }

        /// <summary>
        /// Removes folders that hold no workflow with activities and no subfolders, bottom-up, so a
        /// folder whose only children were empty folders goes too. Example: for project/A/B where B
        /// got no attached workflow, the stack is [project, A, B]; B is popped and removed from A,
        /// then A, now empty, is removed from the project.
        /// </summary>
        private void RemoveEmptyDirectories(FolderNodeModel projectNode, GetRequestContext context)
        {
            Stack<FolderNodeModel> folderNodeModelsStack = new ();
            TraversePreOrder(projectNode, folderNodeModelsStack);

            // Stopping at one element keeps the project node, which was pushed first, from ever
            // being removed.
            while (folderNodeModelsStack.Count > 1)
            {
                var node = folderNodeModelsStack.Pop();
                if (!node.Workflows.Any(wf => wf.Activities.Count > 0) && !node.Folders.Any())
                {
                    // remove directory
                    var parent = _fileSystem.Path.GetDirectoryName(node.Path);
                    // Every folder was registered when it was created and parents are popped after
                    // their children, so this lookup finds the existing parent rather than
                    // creating one.
                    var parentNode = GetDirectoryModel(parent, context);
                    (parentNode.Folders as IList<FolderNodeModel>)?.Remove(node);
                    context.Folders.Remove(node.Path);
                }
            }
        }

        /// <summary>
        /// Pushes the node and then its descendants depth-first, so popping the stack visits every
        /// child before its parent.
        /// </summary>
        private static void TraversePreOrder(
            FolderNodeModel folderNodeModel,
            Stack<FolderNodeModel> folderNodeModelsStack)
        {
            if (folderNodeModel == null)
            {
                return;
            }

            folderNodeModelsStack.Push(folderNodeModel);
            foreach (var folderNodeModelChild in folderNodeModel.Folders)
            {
                TraversePreOrder(folderNodeModelChild, folderNodeModelsStack);
            }
        }

        /// <summary>
        /// Recurses into subfolders first, then sets this folder's status from its subfolders and
        /// workflows. If every child is AllValid, which includes having no children because All is
        /// true on an empty sequence, the folder is AllValid. If at least one child is AllValid or
        /// SomeValid, it is SomeValid; otherwise the status is left as it was.
        /// </summary>
        private void UpdateFolderStatus(FolderNodeModel parent)
        {
            if (parent.Folders != null)
            {
                foreach (var item in parent.Folders)
                {
                    UpdateFolderStatus(item);
                }
            }

            var union = (parent.Folders ?? Enumerable.Empty<IPathNodeModel>()).Union(parent.Workflows ?? Enumerable.Empty<IPathNodeModel>());

            if (union.All(p => p.Status == PathNodeStatus.AllValid))
            {
                parent.Status = PathNodeStatus.AllValid;
                return;
            }

            if (union.Any(p => p.Status == PathNodeStatus.AllValid || p.Status == PathNodeStatus.SomeValid))
            {
                parent.Status = PathNodeStatus.SomeValid;
            }
        }

        /// <summary>
        /// AllValid when every reference is Valid, AllMissing when every reference is Missing,
        /// otherwise unset. An activity whose status is still unset and which has supported
        /// content, including one with no references, becomes ContentAvailable. Example: references
        /// Valid and Missing give no status, and a non-null SupportedContent list then yields
        /// ContentAvailable.
        /// </summary>
        private static void UpdateActivityStatus(ActivityWithReference activityNode)
        {
            if (activityNode.ObjectReferences.Count > 0)
            {
                if (activityNode.ObjectReferences.All(r => r.Status == ActivityObjectReferenceStatus.Valid))
                {
                    activityNode.Status = ActivityReferenceStatus.AllValid;
                }
                else if (activityNode.ObjectReferences.All(r => r.Status == ActivityObjectReferenceStatus.Missing))
                {
                    activityNode.Status = ActivityReferenceStatus.AllMissing;
                }
            }

            if (!activityNode.Status.HasValue && activityNode.SupportedContent != null)
            {
                activityNode.Status = ActivityReferenceStatus.ContentAvailable;
            }
        }

        /// <summary>
        /// Builds one activity node from all results sharing an activity key; the first result
        /// supplies the activity data and the supported content. Returns null when that first
        /// result has an empty object reference and no supported content value, and
        /// CreateWorkflowNode filters such nulls out.
        /// </summary>
        private ActivityWithReference CreateActivityNode(
            IEnumerable<IFindActivityWithReferenceResult> references,
            WorkflowNodeModel workflowNode,
            GetRequestContext context)
        {
            var refs = references.ToList();
            var firstRef = refs.First();
            if (firstRef.ObjectReference.IsEmpty() && !firstRef.ObjectReference.HasSupportedContentValue)
            {
                return null;
            }

            var activityNode = new ActivityWithReference(firstRef, workflowNode);
            activityNode.ObjectReferences = refs
                            .Select(r => CreateObjectReferenceNode(r, activityNode, context))
                            .OfType<ActivityObjectReference>()
                            .ToList();
            activityNode.SupportedContent = firstRef.ObjectReference
                    .SupportedContent?
                    .Select(s => new ActivitySupportedContent(
                        GetContentName(s, context),
                        s,
                        activityNode))
                    .ToList();

            UpdateActivityStatus(activityNode);
            return activityNode;
        }

        /// <summary>
        /// The sentinel id EmptyObjectReference gives Empty, an id absent from the resolved objects
        /// gives Missing, and any other id gives Valid.
        /// </summary>
        private ActivityObjectReference CreateObjectReferenceNode(
            IFindActivityWithReferenceResult r,
            ActivityWithReference activityNode,
            GetRequestContext context)
        {
            var objectReference = r.ObjectReference;
            ObjectModel objectNode = null;

            var status = ActivityObjectReferenceStatus.Valid;
            if (objectReference.ObjectId == "EmptyObjectReference")
            {
                status = ActivityObjectReferenceStatus.Empty;
            }
            else if (!context.Objects.TryGetValue(objectReference.ObjectId, out objectNode))
            {
                Trace.WriteLine($"Object with id {objectReference.ObjectId} not found");
                status = ActivityObjectReferenceStatus.Missing;
            }

            // Missing and empty references still get a placeholder object carrying the raw id, so
            // every reference node has an object.
            objectNode ??= new ObjectModel { Reference = objectReference.ObjectId };
            return new ActivityObjectReference(objectNode, activityNode, status);
        }

        private void CreateWorkflowNode(KeyValuePair<string, IReadOnlyCollection<IFindActivityWithReferenceResult>> pair, GetRequestContext context)
        {
            var path = _fileSystem.Path.Combine(context.ProjectDir, pair.Key);

            var directoryPath = _fileSystem.Path.GetDirectoryName(path);
            // The directory node is created even if the workflow is later left out;
            // RemoveEmptyDirectories prunes such folders.
            var directoryNode = GetDirectoryModel(directoryPath, context);

            var workflowNode = new WorkflowNodeModel(directoryNode)
            {
                Path = path,
                Name = _fileSystem.Path.GetFileName(path)
            };
            // Results are grouped per activity by Id, falling back to PositionalId when Id is
            // null.
            workflowNode.Activities = pair.Value.GroupBy(r => r.Activity.Id ?? r.Activity.PositionalId)
                                .Select(act => CreateActivityNode(act, workflowNode, context))
                                .OfType<ActivityWithReference>()
                                .ToList();

            // A workflow with no activity left is not attached to the tree.
            if (workflowNode.Activities.Count > 0)
            {
                ((List<WorkflowNodeModel>)directoryNode.Workflows).Add(workflowNode);

                // Only AllValid activities count here: AllValid when all are, SomeValid when at
                // least one is, otherwise unset, whereas folders also count SomeValid children.
                if (workflowNode.Activities.All(a => a.Status == ActivityReferenceStatus.AllValid))
                {
                    workflowNode.Status = PathNodeStatus.AllValid;
                }
                else if (workflowNode.Activities.Any(a => a.Status == ActivityReferenceStatus.AllValid))
                {
                    workflowNode.Status = PathNodeStatus.SomeValid;
                }
            }
        }

        /// <summary>
        /// Falls back to the raw content name when ResolveContentNames found no display name for
        /// it.
        /// </summary>
        private string GetContentName(string contentName, GetRequestContext context)
        {
            if (context.ContentDisplayNames.TryGetValue(contentName, out var displayName))
            {
                return displayName;
            }

            return contentName;
        }

        /// <summary>
        /// Returns the folder node for a path, creating it and, recursively, any missing ancestors.
        /// Each new folder is added to its parent's Folders list and registered by full path.
        /// Recursion ends at the first ancestor already in the map, normally the project directory.
        /// Example: with only the project seeded, asking for project/A/B creates A under the
        /// project and then B under A.
        /// </summary>
        private FolderNodeModel GetDirectoryModel(string folderPath, GetRequestContext context)
        {
            if (context.Folders.TryGetValue(folderPath, out var folder))
            {
                return folder;
            }

            folder = new FolderNodeModel
            {
                Name = _fileSystem.Path.GetFileName(folderPath),
                Path = folderPath,
                Workflows = new List<WorkflowNodeModel>(1),
                Folders = new List<FolderNodeModel>(0)
            };

            // The cast below relies on every folder, including the project node, being created
            // with a list for Folders.
            var parentPath = _fileSystem.Path.GetDirectoryName(folderPath);
            (GetDirectoryModel(parentPath, context).Folders as IList<FolderNodeModel>).Add(folder);
            context.Folders[folderPath] = folder;
            return folder;
        }

        private IDictionary<string, string> ResolveContentNames(IReadOnlyCollection<string> contentNames)
        {
            Dictionary<string, string> result = new();

            foreach (var contentName in contentNames)
            {
                var name = _objectBrowserService.GetContent(contentName)?.DisplayName;
                if (name != null)
                {
                    result[contentName] = name;
                }
            }

            return result;
        }

        /// <summary>
        /// Walks each library source's object tree depth-first, awaiting one request at a time, and
        /// maps each wanted id to the object that carries it. An object matches by its own
        /// reference or, failing that, by the first of its aliases that is wanted, and the walk
        /// descends into every object either way. On cancellation the checks return early, so the
        /// map may be partial and the unresolved ids later become Missing.
        /// </summary>
        private async Task<IDictionary<string, ObjectModel>> ResolveObjects(
            LibrarySourceModel[] librarySources,
            HashSet<string> objectIds,
            CancellationToken ct)
        {
            Dictionary<string, ObjectModel> result = new Dictionary<string, ObjectModel>();

            foreach (var source in librarySources)
            {
                // A null parent asks for the source's top-level objects.
                await GetRecursive(source, null);
            }

            return result;

            async Task GetRecursive(LibrarySourceModel source, ObjectModel parent)
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                var objects = await _objectBrowserService.GetObjectsAsync(source, parent);
                if (objects == null) return;

                foreach (var obj in objects)
                {
                    if (objectIds.Contains(obj.Reference))
                    {
                        // fast path
                        result[obj.Reference] = obj;
                    }
                    else
                    {
                        // slow path
                        if (ct.IsCancellationRequested) return;
                        // Aliases are requested per object, so every object whose own reference is
                        // not wanted costs one service call.
                        var aliases = await _objectBrowserService.GetReferenceAliases(new[] {obj.Reference}, false, ct);
                        var matchingAlias = aliases?.FirstOrDefault(s => objectIds.Contains(s));
                        if (matchingAlias != null)
                        {
                            result[matchingAlias] = obj;
                        }
                    }

                    await GetRecursive(source, obj);
                }
            }
        }

        /// <summary>
        /// Per-call state shared by the tree-building helpers: resolved objects by id, content
        /// display names, the project directory and folder nodes by full path.
        /// </summary>
        private class GetRequestContext
        {
            public IDictionary<string, string> ContentDisplayNames { get; set; }

            public IDictionary<string, FolderNodeModel> Folders { get; set; }

            public IDictionary<string, ObjectModel> Objects { get; set; }

            public string ProjectDir { get; set; }
        }
    }
}
