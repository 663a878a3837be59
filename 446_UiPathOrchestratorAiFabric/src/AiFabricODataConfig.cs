/*
 * Registers the AiFabric entity sets and their bound OData functions and actions on a model
 * builder, in three groups: packages, skills and logs. Each return binding names an entity set by
 * string, and those strings must match the set names registered in the same method, or the builder
 * cannot tie results to a set. Functions are side-effect-free calls invoked with GET, while
 * actions are invoked with POST, following the OData conventions the builder uses.
 */
using Microsoft.OData.ModelBuilder;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric
{
    public static class AiFabricODataConfig
    {
        public static void ConfigureModelBuilder(ODataModelBuilder builder)
        {
            SetupMLPackages(builder);
            SetupMLSkills(builder);
            SetupMLLogs(builder);
        }

        private static void SetupMLPackages(ODataModelBuilder builder)
        {
            // Collection-bound operations below hang off the whole set, so they are called on the
            // set path rather than on a single entity key.
            var packageEntityTypeConfiguration = builder.EntitySet<MLPackageDto>("MLPackages").EntityType;
            var packageVersionsEntityTypeConfiguration = builder.EntitySet<MLPackageVersionDto>("MLPackageVersions").EntityType;
            
            // Query over MLPackages
            packageEntityTypeConfiguration.Collection.Function("GetMLPackages")
                .ReturnsCollectionFromEntitySet<MLPackageDto>("MLPackages").Parameter<bool>("publicPackages");

            // Get Package Versions
            var getVersionsFunction = packageVersionsEntityTypeConfiguration.Collection.Function("GetMLPackageVersions")
                .ReturnsCollectionFromEntitySet<MLPackageVersionDto>("MLPackageVersions");
            getVersionsFunction.Parameter<string>("mlPackageId");
            getVersionsFunction.Parameter<bool>("publicPackages");
            // Returns a single version from the MLPackageVersions set, selected by package id and
            // version id parameters rather than by entity key.
            var getVersionByIdFunction = packageVersionsEntityTypeConfiguration.Collection.Function("GetMLPackageVersionById")
                .ReturnsFromEntitySet<MLPackageVersionDto>("MLPackageVersions");
            getVersionByIdFunction.Parameter<string>("mlPackageId");
            getVersionByIdFunction.Parameter<string>("mlPackageVersionId");
            getVersionByIdFunction.Parameter<bool>("publicTenantCheck");

            // Validation Functions
            packageEntityTypeConfiguration.Collection.Function("CheckUniqueMLPackageName").Returns<bool>()
                .Parameter<string>("mlPackageName");

            // Actions

            var signedUrlAction = packageEntityTypeConfiguration.Collection.Action("GenerateSignedUrlForMLPackageUpload").Returns<string>();
            signedUrlAction.Parameter<string>("fileName");
            signedUrlAction.Parameter<string>("contentType");

            packageEntityTypeConfiguration.Collection.Action("CreateMLPackage").ReturnsFromEntitySet<MLPackageDto>("MLPackages")
                .Parameter<MLPackageMetaDataDto>("metadata");
            // Unlike the other package operations this action is bound to a single version entity,
            // not the collection, so it is called on a version key.
            packageVersionsEntityTypeConfiguration.Action("CreateMLPackageVersion").ReturnsFromEntitySet<MLPackageVersionDto>("MLPackageVersions")
                .Parameter<MLPackageMetaDataDto>("metadata");
        }

        private static void SetupMLSkills(ODataModelBuilder builder)
        {
            // MLLicenseField is registered as a keyless complex type so it can appear as a
            // structured value in this model.
            builder.AddComplexType(typeof(MLLicenseField));
            const string mlSkillsEntityName = "MLSkills";
            const string mlSkillVersionsEntityName = "MLSkillVersions";
            var mlSkillEntityTypeConfiguration = builder.EntitySet<MLSkillDto>(mlSkillsEntityName).EntityType;
            var mlSkillVersionsEntityTypeConfiguration = builder.EntitySet<MLSkillVersionDto>(mlSkillVersionsEntityName).EntityType;
            
            // Bound to one MLSkill entity, so rollback applies to a given skill and returns a
            // string rather than an entity.
            var rollbackAction = mlSkillEntityTypeConfiguration.Action("RollbackToPreviousVersion").Returns<string>();
            rollbackAction.Parameter<int>("gpuRequired");
            rollbackAction.Parameter<int>("deploymentsRequired");
            mlSkillVersionsEntityTypeConfiguration.Collection.Function("GetMLSkillVersions").ReturnsCollectionFromEntitySet<MLSkillVersionDto>(mlSkillVersionsEntityName).Parameter<string>("mlSkillId");
            var createAction = mlSkillEntityTypeConfiguration.Collection.Action("CreateMLSkill").ReturnsFromEntitySet<MLSkillDto>(mlSkillsEntityName);
            createAction.Parameter<MLSkillCreationRequest>("MLSkillCreationRequest");
            // The flag's parameter name comes from nameof, so it stays "UsingPublicPackage" in
            // step with the property name.
            createAction.Parameter<bool>(nameof(MLSkillCreationRequest.UsingPublicPackage));
            // Bound to a single skill version but returns its result from the MLSkills set, as an
            // MLSkillDto.
            var updateAction = mlSkillVersionsEntityTypeConfiguration.Action("UpdateMLSkillVersion").ReturnsFromEntitySet<MLSkillDto>(mlSkillsEntityName);
            updateAction.Parameter<string>("mlPackageVersionId");
            updateAction.Parameter<string>("processor");
            updateAction.Parameter<int>("gpuRequired");
            updateAction.Parameter<int>("deploymentsRequired");
            mlSkillEntityTypeConfiguration.Collection.Function("GetMLLicenses").Returns<MLLicenseDto>();
        }

        private static void SetupMLLogs(ODataModelBuilder builder)
        {
            // Only the set is registered; logs get the default entity routes and no custom
            // operations.
            builder.EntitySet<MLLogDto>("MLLogs");
        }
    }
}
