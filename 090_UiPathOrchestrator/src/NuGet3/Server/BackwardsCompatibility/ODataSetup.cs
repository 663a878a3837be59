using System.Linq.Expressions;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal static class ODataSetup
    {
        /// <summary>
        /// Registers the OData services that GetODataQueryOptions resolves from the root container.
        /// </summary>
        public static void ConfigureOData(this IEndpointRouteBuilder endpoints)
        {
            endpoints.EnableDependencyInjection(containerBuilder =>
            {
                containerBuilder.AddDefaultODataServices();
                containerBuilder.AddService(ServiceLifetime.Singleton, BuildOdataModel);
                containerBuilder.AddService<ODataUriResolver>(ServiceLifetime.Singleton);
                containerBuilder.AddService(ServiceLifetime.Singleton, typeof(IODataPathHandler), typeof(DefaultODataPathHandler));
            });
        }

        /// <summary>
        /// The "Packages" entity set and the two actions must match the route names, or path
        /// parsing fails.
        /// </summary>
        private static IEdmModel BuildOdataModel(System.IServiceProvider sp)
        {
            var builder = new ODataConventionModelBuilder();
            builder.EntitySet<ODataPackage>("Packages");
            // Composite key, because one id has many versions.
            builder.EntityType<ODataPackage>().HasKey(x => new { x.Id, x.Version });
            builder.Action("FindPackagesById").ReturnsCollectionFromEntitySet<ODataPackage>("Packages");
            builder.Action("Search").ReturnsCollectionFromEntitySet<ODataPackage>("Packages");
            return builder.GetEdmModel();
        }
    }
}
