/*
 * Looks up feeds by id or by tenant and feed name through the feeds manager, keeping only internal
 * feeds. For a found feed it builds a server protocol handler or an internal client, each given
 * fresh definition and content stores from the factory delegates plus its own logger. Nothing is
 * cached between calls, so the service can be shared.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Abp.Dependency;
using Abp.Domain.Uow;

using Castle.Core.Logging;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server
{
	/// <remarks>Keep it stateless to fit well within singleton instance (even as typed factory)</remarks>
	public class ServerFeedsService : ITransientDependency
	{
		/// <summary>
		/// A tenant name equal to this value, in any letter case such as "_SHARED", means the host,
		/// looked up with a null tenant id.
		/// </summary>
		public const string HostIdentifier = "_shared";

		/// <summary>
		/// Delegates resolved by the typed factory; each call yields stores for the given feed.
		/// </summary>
		private readonly Func<InternalFeedInfo, IPackageDefinitionStore> _definitionStoreFactory;
		private readonly Func<InternalFeedInfo, IPackageContentStore> _contentStoreFactory;
		private readonly IFeedAuthorizationService _feedAuthorization;
		private readonly IUnitOfWorkManager _uowManager;
		private readonly ILoggerFactory _loggerFactory;

		public ServerFeedsService( IFeedsManager feedsManager, IUnitOfWorkManager uowManager, Func<InternalFeedInfo, IPackageDefinitionStore> definitionStoreFactory, Func<InternalFeedInfo, IPackageContentStore> contentStoreFactory, IFeedAuthorizationService feedAuthorization, ILoggerFactory loggerFactory )
		{
			_loggerFactory = loggerFactory;
			_definitionStoreFactory = definitionStoreFactory;
			_contentStoreFactory = contentStoreFactory;
			_feedAuthorization = feedAuthorization;

			FeedsManager = feedsManager;
			_uowManager = uowManager;
		}


		public IFeedsManager FeedsManager { get; }


		/// <summary>
		/// Returns null when the feed is missing or is not an internal feed.
		/// </summary>
		public async Task<InternalFeedInfo> GetFeedAsync( Guid feedId, CancellationToken token = default )
			=> ( await FeedsManager.GetFeedAsync( feedId, token ).ConfigureAwait( false ) )?.FeedInfo as InternalFeedInfo;

		public async Task<InternalFeedInfo> FindFeedAsync( int? tenantId, string feedName, CancellationToken token = default )
			=> ( await FeedsManager.FindFeedAsync( tenantId, feedName, token ).ConfigureAwait( false ) )?.FeedInfo as InternalFeedInfo;

		public async Task<InternalFeedInfo> FindFeedAsync( string tenantName, string feedName, CancellationToken token = default )
		{
			if( string.Equals( tenantName, HostIdentifier, StringComparison.OrdinalIgnoreCase ) )
				return ( await FeedsManager.FindFeedAsync( tenantId: null, feedName, token ).ConfigureAwait( false ) )?.FeedInfo as InternalFeedInfo;
			else
				return ( await FeedsManager.FindFeedAsync( tenantName, feedName, token ).ConfigureAwait( false ) )?.FeedInfo as InternalFeedInfo;
		}

		/// <summary>
		/// The null checks run as the first arguments, before the store factories are called with
		/// the feed.
		/// </summary>
		public ServerJsonProtocol CreateServerProtocol( InternalFeedInfo feed, FeedServiceIndex serviceIndex )
			=> new ServerJsonProtocol( feed: feed ?? throw new ArgumentNullException( nameof( feed ) ), serviceIndex: serviceIndex ?? throw new ArgumentNullException( nameof( serviceIndex ) ), _uowManager, _definitionStoreFactory( feed ), _contentStoreFactory( feed ), _feedAuthorization, _loggerFactory.Create( typeof(ServerJsonProtocol) ) );

		/// <summary>
		/// A new client with its own stores is made per call; null feeds are rejected before any
		/// store is created.
		/// </summary>
		public InternalNuGetClient CreateInternalClient( InternalFeedInfo feed )
			=> new InternalNuGetClient( feed ?? throw new ArgumentNullException( nameof( feed ) ), _definitionStoreFactory( feed ), _contentStoreFactory( feed ), _loggerFactory.Create(typeof(InternalNuGetClient)) );
	}
}
