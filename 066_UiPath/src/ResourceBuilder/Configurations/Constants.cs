namespace UiPath.ResourceBuilder.Configurations
{
    /// <summary>
    /// Contains constant values used by the solutions library.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Represents the current version of the solution definition document.
        /// </summary>
        public const string CurrentSolutionDefinitionDocVersion = "1.0.0";

        /// <summary>
        /// Represents the default root folder name for solutions.
        /// </summary>
        public const string DefaultSolutionRootFolderName = "Solution Folder";

        /// <summary>
        /// Represents the default root folder name for solutions in version 2.0.0.
        /// </summary>
        public const string DefaultSolutionRootFolderNameV2 = "solution_folder";

        /// <summary>
        /// Represents the limits used in the solution.
        /// </summary>
        public static class Limits
        {
            /// <summary>
            /// Represents the default resource catalog page size.
            /// </summary>
            public const int DefaultPageSize = 100;
            
        }
        
        /// <summary>
        /// Cache key parts. Changing either constant orphans every entry already written under the
        /// old keys.
        /// </summary>
        public static class Cache
        {
            /// <summary>
            /// Joins key segments, for example the prefix and a segment "x" give "rb-sdk:x".
            /// </summary>
            public const char Separator = ':';
            /// <summary>
            /// The first segment of every cache key, which keeps this library's entries apart from
            /// other users of the same cache.
            /// </summary>
            public const string AppNamePrefix = "rb-sdk";
        }

        /// <summary>
        /// Scope names compared as exact strings, so their casing matters.
        /// </summary>
        public static class WellKnownServiceScopes
        {
            /// <summary>
            /// The default scope for services.
            /// </summary>
            public const string General = "general";
            /// <summary>
            /// Camel case: a lookup using "OrganizationLevel" would not match this value.
            /// </summary>
            public const string OrganizationLevel = "organizationLevel";
        }

        /// <summary>
        /// Contains constant values used by the UiPath Gateway.
        /// </summary>
        public static class GatewayHeaders
        {
            /// <summary>
            /// Represents the account identifier header for gateway requests.
            /// </summary>
            public const string AccountId = "X-UiPath-Internal-AccountId";

            /// <summary>
            /// Represents the tenant identifier header for gateway requests.
            /// </summary>
            public const string TenantId = "X-UIPATH-Internal-TenantId";

            /// <summary>
            /// Checksum Header.
            /// </summary>
            public const string Checksum = "x-uipath-checksum";
        }

        /// <summary>
        /// Contains well-known HTTP header names used across the UiPath.ResourceBuilder solution.
        /// </summary>
        public static class Headers
        {

            /// <summary>
            /// Represents the correlation identifier header for tracing requests across services.
            /// </summary>
            public const string CorrelationId = "X-Correlation-ID";

            /// <summary>
            /// Represents the tenant identifier header for tracing requests across services.
            /// </summary>
            public const string TenantGlobalId = "X-UIPATH-TenantGlobalId";

        }

        /// <summary>
        /// Contains constant values for project settings.
        /// </summary>
        public static class WellKnownPropertyNames
        {
            /// <summary>
            /// Name setting.
            /// </summary>
            public const string Name = "name";

            /// <summary>
            /// Type setting.
            /// </summary>
            public const string Type = "type";

            /// <summary>
            /// FileName setting.
            /// </summary>
            public const string FileName = "fileName";

            /// <summary>
            /// FileReference setting.
            /// </summary>
            public const string FileReference = "fileReference";

            /// <summary>
            /// PackageVersion setting.
            /// </summary>
            public const string PackageVersion = "packageVersion";

            /// <summary>
            /// Package setting.
            /// </summary>
            public const string Package = "package";

            /// <summary>
            /// EntryPointUniqueId setting.
            /// </summary>
            public const string EntryPointUniqueId = "entryPointUniqueId";

            /// <summary>
            /// EntryPointName setting.
            /// </summary>
            public const string EntryPointName = "entryPointName";

            /// <summary>
            /// InputArgumentsSchema setting.
            /// </summary>
            public const string InputArgumentsSchema = "inputArgumentsSchema";

            /// <summary>
            /// OutputArgumentsSchema setting.
            /// </summary>
            public const string OutputArgumentsSchema = "outputArgumentsSchema";

            /// <summary>
            /// InputArgumentsSchemaV2 setting.
            /// </summary>
            public const string InputArgumentsSchemaV2 = "inputArgumentsSchemaV2";

            /// <summary>
            /// OutputArgumentsSchemaV2 setting.
            /// </summary>
            public const string OutputArgumentsSchemaV2 = "outputArgumentsSchemaV2";

            /// <summary>
            /// Impl for package file.
            /// </summary>
            public const string PackageFile = "packageFile";

            /// <summary>
            /// Package key setting.
            /// </summary>
            public const string PackageKey = "packageKey";

            /// <summary>
            /// ProjectId setting (key for webapps).
            /// </summary>
            public const string ProjectId = "projectId";

            /// <summary>
            /// Version setting (key for webapps).
            /// </summary>
            public const string Version = "version";

            /// <summary>
            /// AppSystemName setting (key for webapps).
            /// </summary>
            public const string AppSystemName = "appSystemName";

            /// <summary>
            /// Description setting (key for webapps).
            /// </summary>
            public const string Description = "description";

            /// <summary>
            /// EntryPoints setting (key for webapps).
            /// </summary>
            public const string EntryPoints = "entryPoints";

            /// <summary>
            /// UiappFile for the Upload Webapp Step.
            /// </summary>
            public const string UiappFile = "uiappFile";

            /// <summary>
            /// Package name setting.
            /// </summary>
            public const string PackageName = "packageName";

            /// <summary>
            /// Represents the release reference setting.
            /// </summary>
            public const string ReleaseReference = "releaseRef";

            /// <summary>
            /// Represents the cron expression setting.
            /// </summary>
            public const string CronExpression = "cronExpression";

            /// <summary>
            /// Represents the queue definition reference setting.
            /// </summary>
            public const string QueueDefinitionRef = "queueDefinitionRef";

            /// <summary>
            /// Represents the items activation threshold setting.
            /// </summary>
            public const string ItemsActivationThreshold = "itemsActivationThreshold";

            /// <summary>
            /// Represents the items per job activation target setting.
            /// </summary>
            public const string ItemsPerJobActivationTarget = "itemsPerJobActivationTarget";

            /// <summary>
            /// Represents the maximum jobs for activation setting.
            /// </summary>
            public const string MaxJobsForActivation = "maxJobsForActivation";

            /// <summary>
            /// Represents the connections setting in the process bundle.
            /// </summary>
            public const string Connections = "connections";
        }

        /// <summary>
        /// Constants for well-known project types.
        /// </summary>
        public static class WellKnownProjectType
        {
            /// <summary>
            /// WebApp project type.
            /// </summary>
            public const string WebApp = "webapp";

            /// <summary>
            /// Process project type.
            /// </summary>
            public const string Process = "process";

            /// <summary>
            /// Connector project type.
            /// </summary>
            public const string Connector = "connector";
        }

        /// <summary>
        /// Contains constant values for resource kinds.
        /// </summary>
        public static class ResourceKind
        {
            /// <summary>
            /// Asset resource kind.
            /// </summary>
            public const string Asset = "asset";

            /// <summary>
            /// String asset resource kind.
            /// </summary>
            public const string StringAsset = "stringasset";

            /// <summary>
            /// Integer asset resource kind.
            /// </summary>
            public const string IntegerAsset = "integerasset";

            /// <summary>
            /// Boolean asset resource kind.
            /// </summary>
            public const string BooleanAsset = "booleanasset";

            /// <summary>
            /// Credential asset resource kind.
            /// </summary>
            public const string CredentialAsset = "credentialasset";

            /// <summary>
            /// Secret asset resource kind.
            /// </summary>
            public const string SecretAsset = "secretasset";

            /// <summary>
            /// Bucket resource kind.
            /// </summary>
            public const string Bucket = "bucket";

            /// <summary>
            /// Orchestrator bucket resource kind.
            /// </summary>
            public const string OrchestratorBucket = "orchestratorbucket";

            /// <summary>
            /// Amazon bucket resource kind.
            /// </summary>
            public const string AmazonBucket = "amazonbucket";

            /// <summary>
            /// Azure bucket resource kind.
            /// </summary>
            public const string AzureBucket = "azurebucket";

        }

        /// <summary>
        /// Contains constants related to solution internal resources.
        /// </summary>
        public static class DebugOverwrites
        {
            /// <summary>
            /// The fixed resource overwrites file name.
            /// </summary>
            public const string ResourceOverwritesFileName = "debug_overwrites.json";

            /// <summary>
            /// Represents the current version of the debug overwrites file.
            /// </summary>
            public const string CurrentOverwritesDocVersion = "1.0.0";
        }

        /// <summary>
        /// The metadata file name carries a numeric stamp, so readers should search with the
        /// wildcard pattern instead of using the fixed name.
        /// </summary>
        public static class Metadata
        {
            /// <summary>
            /// Embedded verbatim into ResourceMetadataFileName; it is never parsed.
            /// </summary>
            public const string MetadataFileUnixTime = "1762508256";
            /// <summary>
            /// Matches only files with exactly this stamp, for example
            /// "Files.metadata_1762508256.json".
            /// </summary>
            [Obsolete("Use ResourceMetadataFilePattern instead")]
            public const string ResourceMetadataFileName = "Files.metadata_" + MetadataFileUnixTime + ".json";
            /// <summary>
            /// The * matches any stamp, so files with a fixed or a newer stamp are both found.
            /// </summary>
            public const string ResourceMetadataFilePattern = "Files.metadata_*.json";
        }

        /// <summary>
        /// The translation file names follow the same stamped scheme as the metadata file.
        /// </summary>
        public static class Translations
        {
            /// <summary>
            /// Embedded verbatim into TranslationsBaseFileName; it is never parsed.
            /// </summary>
            public const string TranslationsFileUnixTime = "1762509961";
            /// <summary>
            /// This name has no extension. Callers add "." plus TranslationsBaseFileNameExtension
            /// to it.
            /// </summary>
            [Obsolete("Use TranslationsBaseFilePattern instead")]
            public const string TranslationsBaseFileName = "Files.Translations.Translations-" + TranslationsFileUnixTime;
            /// <summary>
            /// Unlike the base name, this pattern already includes ".json".
            /// </summary>
            public const string TranslationsBaseFilePattern = "Files.Translations.Translations-*.json";
            /// <summary>
            /// Written without a leading dot, so the dot has to be added when this is joined to a
            /// name.
            /// </summary>
            public const string TranslationsBaseFileNameExtension = "json";
            /// <summary>
            /// The language used when no translation language is given.
            /// </summary>
            public const string DefaultLanguage = "en";
        }

        /// <summary>
        /// Constants for well-known Automation Solutions service scopes.
        /// </summary>
        public static class AccessScopes
        {
            /// <summary>
            /// The well-known service name for automation solutions.
            /// </summary>
            public const string AutomationSolutionsServiceName = "automationsolutions";

            /// <summary>
            /// The well-known service name for the Resource Catalog service.
            /// </summary>
            public const string ResourceCatalogServiceName = "resourcecatalog";

            /// <summary>
            /// The well-known service name for the Orchestrator service.
            /// </summary>
            public const string OrchestratorServiceName = "orchestrator";

            /// <summary>
            /// The well-known OAuth 'scope' for the Resource Catalog service API access when used with the GetToken method
            /// from UiPath.Cli.Infrastructure. 
            /// </summary>
            public const string ResourceCatalogServiceTokenScope = "RCS.FolderAuthorization";

            /// <summary>
            /// The well-known OpenId 'scope' for the API access to Automation Solutions.
            /// </summary>
            public const string AutomationSolutionsServiceOpenIdScope = "AutomationSolutions";

            /// <summary>
            /// The well-known OpenId 'scope' for the API access to Orchestrator.
            /// </summary>
            public const string OrchestratorApiUserAccess = "OrchestratorApiUserAccess";
        }
    }
}
