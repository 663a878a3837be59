/*
 * Holds the data for one toolbox activity: its identity, package, documentation and filter flags,
 * plus a few values computed from them. It is always a leaf, so its children are a read-only
 * wrapper over one shared empty list. Its icon is built only on first read, through the Lazy
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public sealed class ActivityModel : ToolboxItemModel, IActivityModel
    {
        public const string ModernFilter = "Modern";

        public const string ClassicFilter = "Classic";

        /// <summary>
        /// One empty list is shared by every instance; the read-only wrapper keeps leaves from
        /// gaining children.
        /// </summary>
        private static List<ToolboxItemModel> _nonEditableList = new List<ToolboxItemModel>(0);

        private readonly Lazy<DrawingImage> _lazy;

        public ActivityModel()
        {
            _children = new ReadOnlyCollection<ToolboxItemModel>(_nonEditableList);
        }

        public ActivityModel(Lazy<DrawingImage> lazy) : this()
        {
            _lazy = lazy;
        }

        public string ClassName { get; set; }

        public string FactoryClassName { get; set; }

        public string SearchClassName { get; set; }

        /// <summary>
        /// The type id of an activity that is known without its type being loaded; a drop of such an
        /// activity asks the designer to add it by this id.
        /// </summary>
        public string ActivityTypeId { get; set; }

        public string Description { get; set; }

        public List<string> ActivityNameSynonyms { get; set; }

        public string PackageName { get; set; }

        public string PackageDisplayName { get; set; }

        public string PackageDisplayNameOrDefault => !string.IsNullOrEmpty(PackageDisplayName) ? PackageDisplayName : PackageName;

        public string PackageVersion { get; set; }

        /// <summary>
        /// Null when the parameterless constructor was used; otherwise the first read forces the
        /// Lazy and later reads reuse that image.
        /// </summary>
        public DrawingImage Icon => _lazy?.Value;

        public string SvgIconUrl { get; set; }

        public string NamespaceString { get; set; }

        public string CategoryPath { get; set; }

        public string AssemblyName { get; set; }

        public IReadOnlyCollection<string> DataIds { get; set; }

        public string ToolTip => GetTooltip();

        private string GetTooltip()
        {
            var packageDetailsTooltip = string.Format(strings.PackageNameTooltipFormat, PackageName);
            // With an empty description the tooltip is only the package line; otherwise the
            // description comes first, on its own line.
            return !string.IsNullOrEmpty(Description) ? $"{Description}{Environment.NewLine}{packageDetailsTooltip}" : packageDetailsTooltip;
        }

        public bool IsResource { get; set; }

        public bool IsBusiness { get; set; }

        public bool IsDevelopment { get; set; }

        public IReadOnlyList<string> FilterAttributes { get; set; }

        /// <summary>
        /// A null FilterAttributes counts as neither Modern nor Classic; both flags are true when
        /// the list holds both markers.
        /// </summary>
        public bool IsModern => FilterAttributes?.Any(a => a == ModernFilter) ?? false;

        public bool IsClassic => FilterAttributes?.Any(a => a == ClassicFilter) ?? false;

        public bool? IsTrigger { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// Only the part of SearchClassName before the first backtick is kept, so generic arity is
        /// dropped, and null parts become empty strings; e.g. namespace "A.B", search name "Foo`1"
        /// and package "P" give "A.B.Foo_P".
        /// </summary>
        public string UniqueId => $"{NamespaceString ?? string.Empty}.{SearchClassName?.Split('`')?.FirstOrDefault() ?? string.Empty}_{PackageName ?? string.Empty}";
    }
}
