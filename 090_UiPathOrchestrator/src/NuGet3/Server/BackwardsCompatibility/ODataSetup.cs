using Microsoft.AspNetCore.OData;
using Microsoft.AspNetCore.Routing;
using Microsoft.OData.Edm;
using Microsoft.OData.ModelBuilder;

namespace UiPath.Orchestrator.NuGet3.Server.BackwardsCompatibility
{
    internal static class ODataSetup
    {
        /// <summary>
        /// The OData services that GetODataQueryOptions resolves; set by ConfigureOData.
        /// </summary>
        public static IServiceProvider RouteServices { get; private set; }

        /// <summary>
        /// Builds the OData services that GetODataQueryOptions resolves: the package's defaults over
        /// the legacy model with filtering, sorting and paging on (the actions validate the query's
        /// limits), for routes that are not OData routes of the program.
        /// </summary>
        public static void ConfigureOData(this IEndpointRouteBuilder endpoints)
        {
            RouteServices = new ODataOptions().Filter().OrderBy().SetMaxTop(null).AddRouteComponents(BuildOdataModel()).GetRouteServices(string.Empty);
        }

        /// <summary>
        /// The "Packages" entity set and the two actions must match the route names, or path
        /// parsing fails.
        /// </summary>
        private static IEdmModel BuildOdataModel()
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
