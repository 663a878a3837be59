/*
 * Holds the SQL text for reading entities, their folder links and their tags, grouped into three
 * lookup tables keyed by entity type name. Every query keeps only tenants that are not deleted and
 * have an AccountId, and returns AccountKey and TenantKey beside the entity key. Entity queries
 * contain a {0} or {1} composite-format placeholder for SearchState, so their text must be
 * formatted before it is valid SQL. Link and tag queries run as they stand.
 */
using System.Collections.Generic;

namespace UiPath.ResourceCatalogService.Tools.Core
{
    public static class Queries
    {
        /// <summary>
        /// Folder-link queries, declared as one const list, each returning FolderKey, EntityKey,
        /// TenantKey and AccountKey. Assets, queues, buckets and task catalogs go through a
        /// junction table, whose row must also not be deleted, so an entity in three folders yields
        /// three rows. Processes and triggers read OrganizationUnitId off the entity row itself.
        /// Buckets use Identifier as EntityKey. The folder-scoped package query reaches folders
        /// through the package feed, and its GROUP BY merges rows that repeat all four output
        /// columns, such as several rows that share one package Key.
        /// </summary>
        public const string GetAssetLinks =
                @"SELECT f.[Key] AS [FolderKey], a.[Key] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                    FROM [dbo].[AssetOrganizationUnits] ao
                    JOIN [dbo].[OrganizationUnits] f ON ao.[OrganizationUnitId] = f.[Id]
                    JOIN [dbo].[Assets] a ON ao.[AssetId] = a.[Id]
                    JOIN [dbo].[Tenants] t ON ao.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                  WHERE a.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND ao.[IsDeleted] = 0 AND f.[IsDeleted] = 0;",

            GetQueueLinks =
                @"SELECT f.[Key] AS [FolderKey], q.[Key] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                    FROM [dbo].[QueueOrganizationUnits] qo
                    JOIN [dbo].[OrganizationUnits] f ON qo.[OrganizationUnitId] = f.[Id]
                    JOIN [dbo].[QueueDefinitions] q ON qo.[QueueDefinitionId] = q.[Id]
                    JOIN [dbo].[Tenants] t ON qo.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                  WHERE q.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND qo.[IsDeleted] = 0 AND f.[IsDeleted] = 0;",

            GetBucketLinks =
                @"SELECT f.[Key] AS [FolderKey], b.[Identifier] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                    FROM [dbo].[BucketOrganizationUnits] bo
                    JOIN [dbo].[OrganizationUnits] f ON bo.[OrganizationUnitId] = f.[Id]
                    JOIN [dbo].[Buckets] b ON bo.[BucketId] = b.[Id]
                    JOIN [dbo].[Tenants] t ON bo.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                  WHERE b.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND bo.[IsDeleted] = 0 AND f.[IsDeleted] = 0;",

            GetTaskCatalogLinks =
                @"SELECT f.[Key] AS [FolderKey], tc.[Key] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                    FROM [dbo].[TaskCatalogOrganizationUnits] tco
                    JOIN [dbo].[OrganizationUnits] f ON tco.[OrganizationUnitId] = f.[Id]
                    JOIN [dbo].[TaskCatalogs] tc ON tco.[TaskCatalogId] = tc.[Id]
                    JOIN [dbo].[Tenants] t ON tco.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                  WHERE tc.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND tco.[IsDeleted] = 0 AND f.[IsDeleted] = 0;",

            GetProcessLinks =
                @"SELECT f.[Key] AS [FolderKey], r.[Key] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                FROM [dbo].[Releases] r
                JOIN [dbo].[OrganizationUnits] f ON r.[OrganizationUnitId] = f.[Id]
                JOIN [dbo].[Tenants] t ON r.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
            WHERE r.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND f.[IsDeleted] = 0;",

            GetTriggerLinks =
                @"SELECT f.[Key] AS [FolderKey], ps.[Key] AS [EntityKey], t.[Key] AS [TenantKey], t.[AccountId] AS [AccountKey]
                FROM [dbo].[ProcessSchedules] ps
                JOIN [dbo].[OrganizationUnits] f ON ps.[OrganizationUnitId] = f.[Id]
                JOIN [dbo].[Tenants] t ON ps.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
              WHERE ps.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND f.[IsDeleted] = 0;",

            GetFolderScopedPackagesLinks =
              @"SELECT
                ou.[Key] AS FolderKey,
                pd.[Key] AS EntityKey,
                t.[Key] AS TenantKey,
                t.[AccountId] AS AccountKey
            FROM [dbo].[PackageDefinitions] pd
            JOIN [dbo].[PackageFeeds] pf ON pd.[FeedId] = pf.[Id]
            JOIN [dbo].[OrganizationUnitPackageFeeds] oupf ON pf.[Id] = oupf.[PackageFeedId]
            JOIN [dbo].[OrganizationUnits] ou ON oupf.[OrganizationUnitId] = ou.[Id]
            JOIN [dbo].[Tenants] t ON pd.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
            WHERE pd.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND pf.[Purpose] = 3 AND pf.[IsDeleted] = 0 AND ou.[IsDeleted] = 0
            GROUP BY ou.[Key], pd.[Key], t.[Key], t.[AccountId]";

        /// <summary>
        /// Builds a tag query from a relation table, an entity table, the relation's foreign-key
        /// column and the entity's key column. These names are spliced into the text as bracketed
        /// identifiers, not sent as SQL parameters, so only fixed table and column names belong
        /// here.
        /// </summary>
        public static string GetTagsQuery(string relationTableName, string entityTableName, string columnName, string keyName = "Key")
        {
            // DISTINCT merges repeated tag/entity rows. The entity key column has no alias, so the
            // reader sees it under its own name, Key or Identifier. The tenant is taken from the
            // tag's TenantId.
            return $@"SELECT DISTINCT
                    t.[AccountId] AS AccountKey,
                    t.[Key] AS TenantKey,
                    tag.[DisplayValue],
                    tag.[DisplayName],
                    tag.[Name],
                    tag.[Value],
                    et.[{keyName}]
                FROM [dbo].[{relationTableName}] xt
                JOIN [dbo].[{entityTableName}] et ON et.[Id] = xt.[{columnName}] AND et.[IsDeleted] = 0
                JOIN [dbo].[Tags] tag ON xt.[TagId] = tag.Id AND tag.[IsDeleted] = 0
                JOIN [dbo].[Tenants] t ON tag.[TenantId] = t.[Id] AND t.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL";
        }

        /// <summary>
        /// Entity queries return one row per non-deleted entity with the columns EntityKey,
        /// TenantKey, AccountKey, Timestamp from CreationTime, DisplayName from Name, Description,
        /// UserKey and SearchState. In this interpolated string {{0}} yields a literal {0}, so at
        /// least one format argument is needed. The LEFT JOIN keeps entities whose creator is null
        /// or has no Users row, with UserKey null. These are static fields, not const, so the
        /// dictionaries below see their text only because those dictionaries are declared, and so
        /// initialized, after them.
        /// </summary>
        public static string GetAssets =
            $@"SELECT 
                a.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                a.[CreationTime] AS [Timestamp],
                a.[Name] AS [DisplayName],
                a.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[Assets] a
                JOIN [dbo].[Tenants] t ON a.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON a.[CreatorUserId] = u.[Id]
              WHERE a.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Same shape as GetAssets over QueueDefinitions, the table that the queue link and queue
        /// tag queries also join.
        /// </summary>
        public static string GetQueues =
             $@"SELECT 
                q.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                q.[CreationTime] AS [Timestamp],
                q.[Name] AS [DisplayName],
                q.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[QueueDefinitions] q
                JOIN [dbo].[Tenants] t ON q.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON q.[CreatorUserId] = u.[Id]
              WHERE q.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Uses Identifier as EntityKey, as GetBucketLinks and the Bucket tag query do, so rows
        /// from all three carry the same bucket value.
        /// </summary>
        public static string GetBuckets =
            $@"SELECT 
                b.[Identifier] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                b.[CreationTime] AS [Timestamp],
                b.[Name] AS [DisplayName],
                b.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[Buckets] b
                JOIN [dbo].[Tenants] t ON b.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON b.[CreatorUserId] = u.[Id]
              WHERE b.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Same shape as GetAssets over TaskCatalogs.
        /// </summary>
        public static string GetTaskCatalogs =
            $@"SELECT 
                tc.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                tc.[CreationTime] AS [Timestamp],
                tc.[Name] AS [DisplayName],
                tc.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[TaskCatalogs] tc
                JOIN [dbo].[Tenants] t ON tc.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON tc.[CreatorUserId] = u.[Id]
              WHERE tc.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Reads Releases, the table that GetProcessLinks and the Process tag query also use for
        /// processes.
        /// </summary>
        public static string GetProcesses =
            $@"SELECT 
                r.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                r.[CreationTime] AS [Timestamp],
                r.[Name] AS [DisplayName],
                r.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[Releases] r
                JOIN [dbo].[Tenants] t ON r.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON r.[CreatorUserId] = u.[Id]
              WHERE r.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Reads ProcessSchedules. The explicit Description alias leaves the column name the same
        /// as in the other entity queries.
        /// </summary>
        public static string GetTriggers =
            $@"SELECT 
                ps.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                ps.[CreationTime] AS [Timestamp],
                ps.[Name] AS [DisplayName],
                ps.[Description] AS [Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[ProcessSchedules] ps
                JOIN [dbo].[Tenants] t ON ps.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON ps.[CreatorUserId] = u.[Id]
               WHERE ps.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;";

        /// <summary>
        /// Same shape, but also drops machines whose Scope is 1 or 2. Machines have no link or tag
        /// query, so this appears only in TenantEntityQueries.
        /// </summary>
        public static string GetMachines =
            $@"SELECT 
                m.[Key] AS [EntityKey],
                t.[Key] AS [TenantKey],
                t.[AccountId] AS [AccountKey],
                m.[CreationTime] AS [Timestamp],
                m.[Name] AS [DisplayName],
                m.[Description],
                u.[Key] as [UserKey],
                {{0}} AS [SearchState]
                FROM [dbo].[Machines] m
                JOIN [dbo].[Tenants] t ON m.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                LEFT JOIN [dbo].[Users] u ON m.[CreatorUserId] = u.[Id]
            WHERE m.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND m.[Scope] NOT IN (1, 2);";

        /// <summary>
        /// The inner query numbers each Key's rows from the highest ComparableVersion down, and the
        /// outer query keeps RowNumber 1. For example, rows with ComparableVersion 3, 2 and 1 get
        /// numbers 1, 2 and 3, and only the first is returned, with its own timestamp, title and
        /// creator. ISNULL falls back to Identifier when Title is null. The placeholder is {1}, so
        /// formatting needs at least two arguments and uses the second.
        /// </summary>
        public static string GetPackages =
            $@"SELECT 
                [EntityKey],
                [TenantKey],
                [AccountKey],
                [Timestamp],
                [DisplayName],
                [Description],
                [UserKey],
                {{1}} AS [SearchState]
              FROM
                (
                    SELECT
                        pd.[Key] AS [EntityKey], 
                        t.[Key] AS [TenantKey],
                        t.[AccountId] AS [AccountKey],
                        pd.[CreationTime] AS [Timestamp],
                        ISNULL(pd.[Title], pd.[Identifier]) AS [DisplayName],
                        pd.[Description],
                        u.[Key] as [UserKey],
                        pd.[Version],
                        ROW_NUMBER() OVER (PARTITION BY pd.[Key] ORDER BY pd.[ComparableVersion] DESC) AS RowNumber
                    FROM [dbo].[PackageDefinitions] pd
                    JOIN [dbo].[PackageFeeds] pf ON pd.[FeedId] = pf.[Id]
                    JOIN [dbo].[Tenants] t ON pd.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                    LEFT JOIN [dbo].[Users] u ON pd.[CreatorUserId] = u.[Id]
                    WHERE pd.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND pf.[Purpose] = 1 AND pf.[IsDeleted] = 0
                ) AS Packages WHERE Packages.[RowNumber] = 1
                ";

        /// <summary>
        /// Same as GetPackages except that it keeps feeds with Purpose 2 and does not select
        /// Version in the inner query.
        /// </summary>
        public static string GetLibraries =
             $@"SELECT 
                [EntityKey],
                [TenantKey],
                [AccountKey],
                [Timestamp],
                [DisplayName],
                [Description],
                [UserKey],
                {{1}} AS [SearchState]
              FROM
                (
                    SELECT
                        pd.[Key] AS [EntityKey],
                        t.[Key] AS [TenantKey],
                        t.[AccountId] AS [AccountKey],
                        pd.[CreationTime] AS [Timestamp],
                        ISNULL(pd.[Title], pd.[Identifier]) AS [DisplayName],
                        pd.[Description],
                        u.[Key] as [UserKey],
                        ROW_NUMBER() OVER (PARTITION BY pd.[Key] ORDER BY pd.[ComparableVersion] DESC) AS RowNumber
                    FROM [dbo].[PackageDefinitions] pd
                    JOIN [dbo].[PackageFeeds] pf ON pd.[FeedId] = pf.[Id]
                    JOIN [dbo].[Tenants] t ON pd.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                    LEFT JOIN [dbo].[Users] u ON pd.[CreatorUserId] = u.[Id]
                    WHERE pd.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND pf.[Purpose] = 2 AND pf.[IsDeleted] = 0
                ) AS Packages WHERE Packages.[RowNumber] = 1";

        /// <summary>
        /// Same as GetPackages except for Purpose 3, the feed filter GetFolderScopedPackagesLinks
        /// also applies; the two are paired under Package in FolderEntityQueries.
        /// </summary>
        public static string GetFolderScopedPackages =
            $@"SELECT 
                [EntityKey],
                [TenantKey],
                [AccountKey],
                [Timestamp],
                [DisplayName],
                [Description],
                [UserKey],
                {{1}} AS [SearchState]
              FROM
                (
                    SELECT
                        pd.[Key] AS [EntityKey],
                        t.[Key] AS [TenantKey],
                        t.[AccountId] AS [AccountKey],
                        pd.[CreationTime] AS [Timestamp],
                        ISNULL(pd.[Title], pd.[Identifier]) AS [DisplayName],
                        pd.[Description],
                        u.[Key] as [UserKey],
                        pd.[Version],
                        ROW_NUMBER() OVER (PARTITION BY pd.[Key] ORDER BY pd.[ComparableVersion] DESC) AS RowNumber
                    FROM [dbo].[PackageDefinitions] pd
                    JOIN [dbo].[PackageFeeds] pf ON pd.[FeedId] = pf.[Id]
                    JOIN [dbo].[Tenants] t ON pd.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                    LEFT JOIN [dbo].[Users] u ON pd.[CreatorUserId] = u.[Id]
                    WHERE pd.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL AND pf.[Purpose] = 3 AND pf.[IsDeleted] = 0
                ) AS Packages WHERE Packages.[RowNumber] = 1";

        /// <summary>
        /// Maps each entity type name to its tag query, with the same seven keys as
        /// FolderEntityQueries. A duplicate key in this initializer would throw during static
        /// initialization, making the first use of Queries fail.
        /// </summary>
        public static readonly Dictionary<string, string> TagsQueries = new()
        {
            { "Asset", GetTagsQuery("AssetTags", "Assets", "AssetId", "Key") },
            { "Queue", GetTagsQuery("QueueDefinitionTags", "QueueDefinitions", "QueueDefinitionId", "Key") },
            { "Bucket", GetTagsQuery("BucketTags", "Buckets", "BucketId", "Identifier") },
            { "Process", GetTagsQuery("ReleaseTags", "Releases", "ReleaseId", "Key") },
            { "Trigger", GetTagsQuery("ProcessScheduleTags", "ProcessSchedules", "ProcessScheduleId", "Key") },
            { "TaskCatalog", GetTagsQuery("TaskCatalogTags", "TaskCatalogs", "TaskCatalogId", "Key") },
            { "Package", GetTagsQuery("PackageTags", "PackageDefinitions", "PackageId", "Key") }
        };

        /// <summary>
        /// Pairs each folder-scoped type's entity query with its link query. The tuples hold the
        /// string references present at initialization, so assigning a GetX field later does not
        /// change these entries. The Package key here maps to the Purpose 3 queries, while
        /// TenantEntityQueries maps the same key to GetPackages.
        /// </summary>
        public static readonly Dictionary<string, (string EntityQuery, string FolderLinkQuery)> FolderEntityQueries = new()
        {
            { "Asset", (GetAssets, GetAssetLinks) },
            { "Queue", (GetQueues, GetQueueLinks) },
            { "Bucket", (GetBuckets, GetBucketLinks) },
            { "Process", (GetProcesses, GetProcessLinks) },
            { "Trigger", (GetTriggers, GetTriggerLinks) },
            { "TaskCatalog", (GetTaskCatalogs, GetTaskCatalogLinks) },
            { "Package", (GetFolderScopedPackages, GetFolderScopedPackagesLinks) } 
        };

        /// <summary>
        /// Tenant-level entity queries with no folder links. Of these three keys, only Package also
        /// has a tag query, and that query reads PackageDefinitions with no feed filter.
        /// </summary>
        public static readonly Dictionary<string, string> TenantEntityQueries = new()
        {
            { "Machine", GetMachines },
            { "Package", GetPackages },
            { "Library", GetLibraries },
        };
    }
}
