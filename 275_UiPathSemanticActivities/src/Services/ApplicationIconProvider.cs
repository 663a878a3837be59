/*
 * Fetches an application icon as a Base64 string through the driver application service. The
 * pending task is memoized per window handle and favicon URL in a bounded concurrent cache. The
 * public method reads the window handle and builds the key. On a miss, the cache factory starts
 * the driver call. The cache holds the task rather than the string, so a hit hands back the same
 * task instance that the first caller started.
 */
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Caching;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services
{
    internal class ApplicationIconProvider: IApplicationIconProvider
    {
        private readonly IDriverService _driverService;
        private readonly IDriverApplicationService _driverApplicationService;
        /// <summary>
        /// The cache size is bounded by a RemoveOldItemsPolicy constructed with 32.
        /// </summary>
        private readonly ConcurrentCache<CacheKey, Task<string>> _cache = new(new RemoveOldItemsPolicy<CacheKey>(32));

        public ApplicationIconProvider(
            IDriverService driverService,
            IDriverApplicationService driverApplicationService)
        {
            _driverService = driverService;
            _driverApplicationService = driverApplicationService;
        }

        public async Task<string> GetIconBase64Async(IUiNodeX node, NBrowserType browserType, string url)
        {
            var windowHandle = _driverService.GetAttribute<int>(node, UiNodeAttribute.WindowHandle);
            // When GetFavIconUrl returns null, the raw URL is the key. Two URLs that map to the
            // same favicon URL in the same window share one entry and one icon.
            var key = new CacheKey
            {
                WindowHandle = windowHandle,
                Url = url.GetFavIconUrl() ?? url
            };

            // The factory ignores the key argument and closes over node, browserType and the
            // original url. So the driver receives the full page URL, never the favicon URL used
            // for the key.
            return await _cache.GetOrAdd(key, _ =>
                GetIconBase64InternalAsync(node, browserType, url)
            );
        }

        private Task<string> GetIconBase64InternalAsync(IUiNodeX node, NBrowserType browserType, string url)
        {
            var targetApp = new TargetAppModel
            {
                BrowserType = browserType,
                Url = url
            };

            return _driverApplicationService.GetIconAsync(targetApp, node);
        }

        /// <summary>
        /// Being a record, the key compares by WindowHandle and Url values, which is what lets
        /// separately built keys find the same cache entry.
        /// </summary>
        private record CacheKey
        {
            public int WindowHandle { get; init; }
            public string Url { get; init; }
        }
    }
}
