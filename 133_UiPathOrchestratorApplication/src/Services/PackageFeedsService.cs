/*
 * Lists the feeds the current user can reach and fills in each feed's publish URL. Process and
 * library feeds publish to fixed paths under the caller's root URL. Any other feed publishes to
 * its own feed URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.Application.Services
{
	public class PackageFeedsService : UiPathAppServiceBase, IPackageFeedsService
	{
		private readonly IFeedsManager _packageFeedManager;
		public PackageFeedsService(IFeedsManager packageFeedManager)
		{
			_packageFeedManager = packageFeedManager;
		}

		public async Task<IEnumerable<PackageFeedDto>> GetAccessibleFeedsAsync(string rootUrl, Version clientVersion)
		{
			var feedResult = await _packageFeedManager.GetAccessibleFeedsAsync(AbpSession.GetUserId(), rootUrl, clientVersion);

			// Select is deferred, so publish URLs are set only when the caller enumerates the
			// result, and again on each re-enumeration.
			return Mapper.Map<IEnumerable<PackageFeedDto>>(feedResult).Select(dto =>
			{
				string publishUrl;
				switch (dto.Purpose)
				{
					case FeedType.Processes:
						// TrimEnd makes a root with trailing slashes and a root without one
						// produce the same URL, joined by a single slash.
						publishUrl = rootUrl.TrimEnd('/') + "/" + PackagesStrings.ProcessesPublishUrl;
						break;
					case FeedType.Library:
						publishUrl = rootUrl.TrimEnd('/') + "/" + PackagesStrings.LibrariesPublishUrl;
						break;
					default:
						publishUrl = dto.FeedUrl;
						break;
				}

				dto.PublishUrl = publishUrl;
				return dto;
			});
		}
	}
}
