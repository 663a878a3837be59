/*
 * Supplies activity icons as DrawingImage objects. Each one is cached under its lookup string, and
 * a miss is fetched from the inner service, cast to IActivityIconService, with the returned data
 * converted by CrossDomainImageHelper. The cache is cleared whenever the project loader reports an
 * unloaded project, so the next project fetches its icons again. Compatibility checks are passed
 * straight through and are not cached.
 */
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using System.Collections.Concurrent;
using System;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class ActivityIconServiceProxy
        : MarshalByRefServiceProxyBase<IActivityQueryService>, IActivityQueryServiceProxy
    {
        /// <summary>
        /// Both icon methods share this cache. Keys are the raw arguments, so a short type name and
        /// a fully qualified type string for the same activity become separate entries.
        /// </summary>
        readonly ConcurrentDictionary<string, DrawingImage> _iconsCache;

        public ActivityIconServiceProxy(
            IAppDomainController appDomainController,
            IProjectLoaderService projectLoaderService) : base(appDomainController)
        {
            _iconsCache = new ConcurrentDictionary<string, DrawingImage>();
            projectLoaderService.ProjectUnloaded += OnProjectUnloaded;
        }

        void OnProjectUnloaded(object sender, EventArgs e)
        {
            _iconsCache.Clear();
        }

        public DrawingImage GetIcon(string activityTypeName)
        {
            return _iconsCache.GetOrAdd(activityTypeName, name =>
            {
                return CrossDomainImageHelper.FromCrossDomainData(((IActivityIconService)InnerService).GetIcon(name));
            });
        }

        public DrawingImage GetIconFromFullyType(string activityFullType)
        {
            return _iconsCache.GetOrAdd(activityFullType, name =>
            {
                var commaPosition = name.IndexOf(',');
                if (commaPosition < 0)
                    return null;

                var dotWithParameters = name.Substring(0, commaPosition);
                // Drops everything up to and including the first dot. For example, "A.B.C, Asm"
                // gives "A.B.C" and then "B.C". With no dot, IndexOf returns -1, the start index
                // becomes 0, and the whole name is kept.
                var activityTypeName = dotWithParameters.Substring(dotWithParameters.IndexOf('.') + 1);

                return CrossDomainImageHelper.FromCrossDomainData(((IActivityIconService)InnerService).GetIcon(activityTypeName));
            });
        }

        public bool HasCompatibleActivities(string activityDataId)
        {
            return InnerService.HasCompatibleActivities(activityDataId);
        }
    }
}
