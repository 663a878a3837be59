/*
 * Builds the source-control changes tree: it fetches pending changes from the client, lets each
 * registered change-group service and then the root folder organizer claim paths into groups, and
 * lists whatever remains as top-level file nodes. OnRefresh drives the whole pass, and
 * QueryChangeGroups feeds CreateTreeNodes, which consumes the shared path-to-change map so each
 * change appears under at most one group. Check states are captured before the rebuild and
 * reapplied afterwards by path. GetSelectedChanges then turns the checked file nodes back into
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Packaging;
using TelemetryClient.Util;
using UiPath.Shared;
using UiPath.Studio.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.Desktop.Wrappers;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.Shared;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public class ChangesTreeViewModel : GenericTreeViewModel<IChangeTreeNode>, IChangesTreeViewModel
    {
        public delegate IChangesTreeViewModel Factory( IChangesTreeViewModelClient client );
        /// <summary>
        /// Path pair used while querying groups; equality and hashing use only NormalizedPath, so a
        /// probe instance with just NormalizedPath set can remove a matching entry from a HashSet.
        /// </summary>
        class PathInfo
        {
            public string NormalizedPath { get; set; }
            public string Path { get; set; }

            public override bool Equals(object obj)
            {
                var other = obj as PathInfo;
                return other != null && NormalizedPath == other.NormalizedPath;
            }

            public override int GetHashCode()
            {
                return 550573991 + EqualityComparer<string>.Default.GetHashCode( NormalizedPath );
            }
        }

        /// <summary>
        /// State shared by one tree build; ChangeMap is drained as group nodes claim its paths.
        /// </summary>
        class CreateNodeContext
        {
            public IDictionary<string, IChange> ChangeMap { get; set; }
            public IReadOnlyCollection<IChangeGroup> Groups { get; set; }
            public ISet<string> HandledPaths { get; set; }
        }

        private readonly IChangesTreeViewModelClient _client;
        private readonly IIconTools _iconTools;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IFolderOrganizer _rootFolderOrganizer;
        private readonly ISourceControlServiceRepository _serviceRepository;
        private readonly IStatusIconService _statusIconService;
        private bool _hasToolbar;

        public ChangesTreeViewModel( IChangesTreeViewModelClient client,
            ISourceControlServiceRepository serviceRepository,
            IStatusIconService statusIconService,
            IIconTools iconTools,
            IResourceIconsService resourceIconsService,
            IFolderOrganizer rootFolderOrganizer,
            ICommandFactory commandFactory ) : base( commandFactory )
        {
            _client = client;
            _serviceRepository = serviceRepository;
            _statusIconService = statusIconService;
            _iconTools = iconTools;
            _resourceIconsService = resourceIconsService;
            _rootFolderOrganizer = rootFolderOrganizer;

            // The client decides which filters the tree offers.
            Filters.AddRange( client.GetFilters() );
        }

        public IReadOnlyCollection<IChange> Changes { get; private set; } = new IChange[] { };

        public bool HasToolbar
        {
            get => _hasToolbar;
            set => SetIfChanged( value, ref _hasToolbar );
        }


        /// <summary>
        /// The predicate receives each file node's LocalItemPath; returning null leaves that node's
        /// check state unchanged, and non-file nodes are never touched. For example, a predicate
        /// returning null for every path changes nothing.
        /// </summary>
        public void FilterSelectAll( Func<string, bool?> isSelectedPredicate )
        {
            GetAllChangeNodes().ForEach( node =>
            {
                bool? result = null;
                if ( node.Model is IFileChangeTreeNode treeNode )
                    result = isSelectedPredicate( treeNode.LocalItemPath );

                if ( result.HasValue )
                    node.IsChecked = result.Value;
            } );
        }

        public IEnumerable<IChange> GetSelectedChanges()
        {
            // Only checked nodes the client includes count, and the ChangeNode filter drops group
            // nodes, so a checked group contributes nothing itself, only its checked file
            // children.
            return GetAllNodes().OfType<ChangesTreeNodeViewModel>().Where( t => t.IsChecked == true && _client.IsIncluded( t.Model ) )
                .Select( t =>
                {
                    return t.Model;
                } )
                .OfType<ChangeNode>()
                .Select( s => s.Change );
        }

        public override async Task OnRefresh()
        {
            // Captured before TreeItems is cleared, since the rebuilt view models would otherwise
            // lose the user's checks.
            var selection = SaveSelection();
            try
            {
                IsLoading = true;
                TreeItems.Clear();

                Changes = await _client.GetChanges();
            }
            catch ( Exception e )
            {
                IsLoading = false;
                // On a fetch failure the tree is left empty with no changes and the method returns
                // before any grouping or selection restore.
                Changes = new IChange[] { };
                e.Trace( "Changes tree::get changes" );
                return;
            }

            try
            {
                // Keys are lower-cased paths; two changes whose paths differ only in case produce
                // the same key, so ToDictionary throws and the catch below traces it, leaving the
                // tree without items. Changes with no local path are never shown.
                var pendingChangePathMap = Changes.Where( c => c.LocalItemPath != null ).ToDictionary( c => Normalize( c.LocalItemPath ) );

                var affectedPaths = new HashSet<PathInfo>( pendingChangePathMap.Select( p => new PathInfo() { NormalizedPath = p.Key, Path = p.Value.LocalItemPath } ) );

                var result = await QueryChangeGroups( affectedPaths );
                var allGroups = result.allGroups;
                var handledPaths = result.handledPaths;

                var context = new CreateNodeContext()
                {
                    ChangeMap = pendingChangePathMap,
                    Groups = allGroups,
                    HandledPaths = handledPaths
                };
                // Groups come first, then ungrouped changes, so the view model list keeps that
                // order.
                var treeNodes = CreateTreeNodes( context );

                TreeItems.AddRange( treeNodes.Select( model => OnCreateViewModel( model, null ) ) );
                // The toolbar is shown only when at least one service returned a group.
                HasToolbar = allGroups.Count > 0;
            }
            catch ( Exception e )
            {
                e.Trace();
            }
            finally
            {
                IsLoading = false;
            }

            await base.OnRefresh();

            //We have to set the IsChecked property after the tree nodes view models have been generated and not at creation because IsChecked for parent nodes is calculated based on children nodes status.
            RestoreSelection( selection );
            // The refreshed tree starts collapsed.
            OnCollapseAll();
        }

        public override void SearchFor( string searchString )
        {
            // Blank or whitespace-only input clears the search by storing the stripped string and
            // refiltering instead of going through the base search.
            if ( string.IsNullOrWhiteSpace( searchString ) )
            {
                SearchString = searchString.StripWhitespaces();
                FilterItems();
            }
            else
                base.SearchFor( searchString );
        }

        public void SelectAll( bool isSelected )
        {
            GetAllChangeNodes().ForEach( node => node.IsChecked = isSelected );
        }

        protected override void AddSingleSelectActions( TreeNodeViewModel<IChangeTreeNode> item )
        {
            _contextMenuManager.AddMenuActions( _client.GetSingleSelectMenuActions( item ) );
            base.AddSingleSelectActions( item );
        }

        protected override TreeNodeViewModel<IChangeTreeNode> OnCreateViewModel( IChangeTreeNode model,
            TreeNodeViewModel<IChangeTreeNode> parentViewModel )
        {
            // The status icon comes from the model's status; the file icon is resolved separately.
            var icon = _statusIconService.GetChangeListIcon( model.Status );

            // Every new node starts checked; RestoreSelection later overrides this for paths that
            // were in the saved selection.
            var node = new ChangesTreeNodeViewModel( parentViewModel, model, icon ) { Tooltip = model.Tooltip, IsChecked = true };
            ResolveFileIcon( model, node );

            return node;
        }

        private void CreateChangeNode( CreateNodeContext context, ChangeGroupNode node, List<ChangeNode> changes, string path )
        {
            var normalizedPath = Normalize( path );
            // Removing the entry claims the change, so a path listed by several groups appears
            // only under the first node that reaches it; paths with no pending change are skipped.
            if ( context.ChangeMap.TryGetValue( normalizedPath, out var change ) )
            {
                context.ChangeMap.Remove( normalizedPath );

                var changeNode = new ChangeNode( Path.GetFileName( path ), change, node );

                changes.Add( changeNode );
            }
        }

        /// <summary>
        /// Child groups are built before this group's own paths, so when a path sits in both a
        /// child and its parent, the child claims it.
        /// </summary>
        private ChangeGroupNode CreateGroupTreeNode( CreateNodeContext context, IChangeGroup group, IChangeTreeNode parent )
        {
            var node = new ChangeGroupNode( group, parent );

            var groupNodes = new List<ChangeGroupNode>();
            var changeNodes = new List<ChangeNode>();

            node.Children = groupNodes;
            node.IconKey = group.IconKey;

            if ( group.Children != null )
                foreach ( var child in group.Children )
                {
                    var childGroup = CreateGroupTreeNode( context, child, node );
                    groupNodes.Add( childGroup );
                }

            node.Changes = changeNodes;

            foreach ( var path in group.Paths )
                CreateChangeNode( context, node, changeNodes, path );

            // Called after both child lists are filled, so the status can reflect the children.
            node.UpdateStatus();

            return node;
        }

        private IReadOnlyCollection<IChangeTreeNode> CreateTreeNodes( CreateNodeContext context )
        {
            var result = new List<IChangeTreeNode>();

            // groups
            foreach ( var group in context.Groups )
                result.Add( CreateGroupTreeNode( context, group, null ) );

            var nodes = new List<IChangeTreeNode>();

            // user change nodes
            foreach ( var kvx in context.ChangeMap.OrderBy( p => p.Key ) )
            {
                var c = kvx.Value;
                var node = new ChangeNode( Path.GetFileName( c.LocalItemPath ), c, null );
                nodes.Add( node );
            }

            // Ungrouped nodes are sorted by display name, placed after all groups.
            result.AddRange( nodes.OrderBy( s => s.Name ) );


            return result;
        }

        /// <summary>
        /// Depth-first walk yielding each group's paths before its descendants' paths.
        /// </summary>
        private IEnumerable<IReadOnlyCollection<string>> EnumerateHandledPaths( IReadOnlyCollection<IChangeGroup> groups )
        {
            foreach ( var group in groups )
            {
                yield return group.Paths;
                if ( group.Children == null )
                    continue;

                foreach ( var x in EnumerateHandledPaths( group.Children ) )
                    yield return x;
            }
        }

        public IEnumerable<ChangesTreeNodeViewModel> GetAllChangeNodes()
        {
            return GetAllNodes().OfType<ChangesTreeNodeViewModel>();
        }

        /// <summary>
        /// Case-insensitive key, e.g. "Main.XAML" and "main.xaml" normalize to the same
        /// "main.xaml".
        /// </summary>
        string Normalize( string arg ) => arg.ToLowerInvariant();

        async Task<(IReadOnlyCollection<IChangeGroup> allGroups, ISet<string> handledPaths)> QueryChangeGroups( HashSet<PathInfo> affectedPaths )
        {
            var allGroups = new List<IChangeGroup>();
            var handledPaths = new HashSet<string>();

            // Registered services are asked first and the root folder organizer last, so the
            // organizer receives only paths none of the earlier services claimed.
            foreach ( var service in _serviceRepository.EnumerateRegisteredServices<IChangeGroupService>().Concat( new[] { _rootFolderOrganizer } ) )
            {
                IReadOnlyCollection<IChangeGroup> groups = null;
                try
                {
                    // A failing service is traced and skipped; later services still run with the
                    // current unclaimed paths.
                    groups = await service.GetGroupsAsync( affectedPaths.Select( p => p.Path ).ToList() );
                }
                catch ( Exception e )
                {
                    e.Trace( nameof( QueryChangeGroups ) );
                }

                if ( groups != null )
                {
                    var handled = EnumerateHandledPaths( groups ).SelectMany( p => p ).Select( Normalize ).ToList();

                    // Claimed paths are removed before the next service runs, narrowing its input.
                    handled.ForEach( p => affectedPaths.Remove( new PathInfo() { NormalizedPath = p } ) );

                    allGroups.AddRange( groups );
                    handledPaths.AddRange( handled );

                    groups = null;
                }
            }

            return ( allGroups, handledPaths );
        }

        private void ResolveFileIcon( IChangeTreeNode model, ChangesTreeNodeViewModel vm )
        {
            try
            {
                // A resource icon key takes precedence; the file-path icon is only a fallback for
                // file nodes when no keyed icon was found.
                if ( !string.IsNullOrEmpty( model.IconKey ) )
                    vm.FileIcon =_resourceIconsService.GetDrawingImageFromKey( model.IconKey );

                if ( vm.FileIcon == null )
                {
                    if ( model is IFileChangeTreeNode node && node.LocalItemPath != null )
                        vm.FileIcon = _iconTools.GetFileIcon( node.LocalItemPath );
                }
            }
            catch
            {
                // ignored
            }
        }

        private void RestoreSelection( IDictionary<string, bool?> selection )
        {
            var nodes = GetAllChangeNodes();
            foreach ( var node in nodes )
            {
                // Lookup uses the exact, non-normalized LocalItemPath, so a path whose case
                // changed between refreshes keeps the default checked state.
                if ( node.Model is ChangeNode changeNode && selection.TryGetValue( changeNode.LocalItemPath, out var isChecked ) )
                    node.IsChecked = isChecked;
            }
        }

        private IDictionary<string, bool?> SaveSelection()
        {
            try
            {
                // Keys are raw LocalItemPath values; duplicate paths make ToDictionary throw, and
                // the empty dictionary returned below means every rebuilt node stays checked.
                return GetAllChangeNodes()
                    .Where( n => n.Model is ChangeNode )
                    .ToDictionary( c => ( c.Model as ChangeNode ).LocalItemPath, c => c.IsChecked );
            }
            catch ( Exception e )
            {
                e.Trace( nameof( SaveSelection ) );
            }

            return new Dictionary<string, bool?>();
        }
    }
}
