using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Abp.Domain.Uow;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

using Newtonsoft.Json;

using NuGet.Versioning;

using UiPath.Orchestrator.NuGet3.Protocol;


namespace UiPath.Orchestrator.NuGet3.Server
{
	/// <summary>
	/// The HTTP routes of the internal feeds' JSON protocol, by feed id under "v3/{feedId}/" (where the
	/// v2 routes' download links point): the service index, registrations ("registration/"), package
	/// versions, content and manifests ("packages/"), search ("query"), and push, delete and relist
	/// ("package", with the feed's API key in X-NuGet-ApiKey). Each call runs in a unit of work in the
	/// feed's tenant; a protocol error answers its status with its message.
	/// </summary>
	public static class NuGet3EndpointRouteBuilderExtensions
	{
		private const string Feed = "v3/{feedId:guid}/";

		public static void MapNuGet3Server( this IEndpointRouteBuilder endpoints )
		{
			endpoints.MapGet( Feed + "index.json", context => RunAsync( context, ( _, root, _ ) => Task.FromResult<object>( new
			{
				version = "3.0.0",
				resources = new[]
				{
					Resource( root + "packages/", "PackageBaseAddress/3.0.0" ),
					Resource( root + "registration/", "RegistrationsBaseUrl" ),
					Resource( root + "query", "SearchQueryService" ),
					Resource( root + "package", "PackagePublish/2.0.0" ),
				},
			} ) ) );

			endpoints.MapGet( Feed + "registration/{id}/index.json", context => RunAsync( context, async ( p, _, token ) => await p.GetRegistrationIndexAsync( Id( context ), token ) ) );
			endpoints.MapGet( Feed + "registration/{id}/page/{lower}/{upper}.json", context => RunAsync( context, async ( p, _, token ) =>
				await p.GetRegistrationPageAsync( Id( context ), Version( context, "lower" ), Version( context, "upper" ), token ) ) );
			endpoints.MapGet( Feed + "registration/{id}/{version}.json", context => RunAsync( context, async ( p, _, token ) => await p.GetRegistrationLeafAsync( Id( context ), Version( context ), token ) ) );

			endpoints.MapGet( Feed + "packages/{id}/index.json", context => RunAsync( context, async ( p, _, token ) => await p.GetVersionsAsync( Id( context ), token ) ) );
			endpoints.MapGet( Feed + "packages/{id}/{version}/{file}.nupkg", context => RunAsync( context, async ( p, _, token ) => await p.GetContentStreamAsync( Id( context ), Version( context ), true, token ) ) );
			endpoints.MapGet( Feed + "packages/{id}/{version}/{file}.nuspec", context => RunAsync( context, async ( p, _, token ) => await p.GetManifestStreamAsync( Id( context ), Version( context ), token ) ) );

			endpoints.MapGet( Feed + "query", context => RunAsync( context, async ( p, _, token ) =>
			{
				var query = context.Request.Query;
				return await p.SearchAsync( new SearchOptions
				{
					QueryText = query["q"],
					Skip = int.TryParse( query["skip"], out var skip ) ? skip : 0,
					Take = int.TryParse( query["take"], out var take ) ? take : 20,
					IncludePrerelease = string.Equals( query["prerelease"], "true", StringComparison.OrdinalIgnoreCase ),
					IncludeSemVer2 = ( (string)query["semVerLevel"] )?.StartsWith( "2", StringComparison.Ordinal ) == true,
				}, token );
			} ) );

			endpoints.MapPut( Feed + "package", context => RunAsync( context, async ( p, _, token ) =>
			{
				// A push sends the package as the request's file, or as its body; it is read whole.
				var package = new MemoryStream();
				await ( context.Request.HasFormContentType && ( await context.Request.ReadFormAsync( token ) ).Files.FirstOrDefault() is { } file
					? file.OpenReadStream()
					: context.Request.Body ).CopyToAsync( package, token );
				package.Position = 0;
				await p.PushAsync( ApiKey( context ), package, token );
				context.Response.StatusCode = StatusCodes.Status201Created;
				return null;
			} ) );
			endpoints.MapDelete( Feed + "package/{id}/{version}", context => RunAsync( context, async ( p, _, token ) =>
			{
				await p.DeleteAsync( ApiKey( context ), Id( context ), Version( context ), token );
				context.Response.StatusCode = StatusCodes.Status204NoContent;
				return null;
			} ) );
			endpoints.MapPost( Feed + "package/{id}/{version}", context => RunAsync( context, async ( p, _, token ) =>
			{
				await p.RelistAsync( ApiKey( context ), Id( context ), Version( context ), token );
				return null;
			} ) );
		}

		private static Dictionary<string, string> Resource( string id, string type ) => new Dictionary<string, string> { ["@id"] = id, ["@type"] = type };

		private static string Id( HttpContext context ) => (string)context.GetRouteValue( "id" );

		private static NuGetVersion Version( HttpContext context, string name = "version" ) => NuGetVersion.Parse( (string)context.GetRouteValue( name ) );

		private static string ApiKey( HttpContext context ) => context.Request.Headers["X-NuGet-ApiKey"];

		/// <summary>
		/// Finds the feed (across tenants), runs the call on its protocol in the feed's tenant, and
		/// writes what it gives: a stream as it is, a resource as JSON.
		/// </summary>
		private static async Task RunAsync( HttpContext context, Func<ServerJsonProtocol, string, CancellationToken, Task<object>> call )
		{
			var feeds = context.RequestServices.GetRequiredService<ServerFeedsService>();
			var uowManager = context.RequestServices.GetRequiredService<IUnitOfWorkManager>();
			var options = new UnitOfWorkOptions { IsTransactional = false };
			options.FilterOverrides.Add( new DataFilterConfiguration( AbpDataFilters.MayHaveTenant, false ) );
			options.FilterOverrides.Add( new DataFilterConfiguration( AbpDataFilters.MustHaveTenant, false ) );

			object result;
			using( var uow = uowManager.Begin( options ) )
			{
				var feed = await feeds.GetFeedAsync( Guid.Parse( (string)context.GetRouteValue( "feedId" ) ), context.RequestAborted );
				if( feed == null )
				{
					context.Response.StatusCode = StatusCodes.Status404NotFound;
					return;
				}

				var root = $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}/v3/{feed.Id:n}/";
				var protocol = feeds.CreateServerProtocol( feed, new FeedServiceIndex( new Uri( root + "registration/" ), new Uri( root + "packages/" ) ) );
				try
				{
					using( uowManager.Current.EnableFilter( AbpDataFilters.MayHaveTenant, AbpDataFilters.MustHaveTenant ) )
					using( uowManager.Current.SetTenantId( feed.Tenant?.Id, false ) )
					{
						result = await call( protocol, root, context.RequestAborted );
					}
				}
				catch( NuGetProtocolException e )
				{
					context.Response.StatusCode = (int)e.StatusCode;
					await context.Response.WriteAsync( e.Message );
					return;
				}

				await uow.CompleteAsync();
			}

			if( result is Stream stream )
			{
				using( stream )
				{
					context.Response.ContentType = "application/octet-stream";
					await stream.CopyToAsync( context.Response.Body, context.RequestAborted );
				}
			}
			else if( result != null )
			{
				context.Response.ContentType = "application/json";
				await context.Response.WriteAsync( JsonConvert.SerializeObject( result ) );
			}
		}
	}
}
