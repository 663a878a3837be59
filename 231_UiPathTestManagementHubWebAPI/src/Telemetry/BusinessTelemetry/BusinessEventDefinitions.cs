/*
 * Builds the set of SQL queries that collect per-tenant usage metrics for business telemetry,
 * along with the date parameters those queries expect. The constructor picks one of two sets of
 * column aliases for the tenant and organization key and name columns. Every query string embeds
 * those aliases, so a given instance always emits consistently named columns. Definitions builds
 * one BusinessEventDefinition per event name, each holding one or more queries. The queries are
 * written inline or built by the private helpers, which share the TotalCount and
 * WhereCreatedBeforeMetricsDate fragments. Most queries reference @metricsDate and @monthAgo,
 * which GetSqlParameters supplies, so that dictionary has to be bound when those queries run.
 */
using Microsoft.Extensions.Options;

using System;
using System.Collections.Generic;
using System.Linq;

using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry
{
    /// <summary>
    /// Holds no state beyond the four alias strings set in the constructor; every query string and
    /// parameter dictionary is built on demand from them and from the constants below.
    /// </summary>
    internal sealed class BusinessEventDefinitions : IBusinessEventDefinitions
    {
        /// <summary>
        /// Connector type values compared with the [Type] column of [tmcore].[Connectors]; a
        /// connector is counted only when its stored type equals one of these strings.
        /// </summary>
        private const string JiraServerConnectorName = "Jira";
        /// <summary>
        /// The two Jira Cloud authentication types go to GetJiraConnectorQueries together, so
        /// Db.Integration.JiraCloud reports their combined counts while Db.Integration.Jira covers
        /// only the server type.
        /// </summary>
        private const string JiraCloudBasicAuthConnectorName = "JiraCloudBasicAuth";
        private const string JiraCloudOAuthConnectorName = "JiraCloudOAuth";
        /// <summary>
        /// Server and cloud XRay types are reported as separate events, each filtering the [tmxray]
        /// tables, which both events read, by connector type through the join to [Connectors].
        /// </summary>
        private const string XRayServerConnectorName = "XRay";
        private const string XRayCloudConnectorName = "XrayCloud";
        /// <summary>
        /// Redmine has its own query builder because its usage query reads only requirements linked
        /// through [tmredmine].
        /// </summary>
        private const string RedmineConnectorName = "Redmine";

        /// <summary>
        /// SELECT-list fragment that counts every row in the current GROUP BY group and always
        /// names the column [Total].
        /// </summary>
        private const string TotalCount = "COUNT(*) AS [Total]";
        private const string WhereCreatedBeforeMetricsDate = "WHERE [Created] <= @metricsDate";
        /// <summary>
        /// Output column aliases for the tenant and organization key and name columns; set once in
        /// the constructor and interpolated into the queries, so they fix the result column names
        /// for the lifetime of the instance.
        /// </summary>
        private readonly string _tenantIdString;
        private readonly string _tenantNameString;
        private readonly string _organizationIdString;
        private readonly string _organizationNameString;

        /// <summary>
        /// Only the output column names differ between the two branches below; the tables, filters
        /// and values queried stay the same.
        /// </summary>
        public BusinessEventDefinitions(IOptions<PlatformConfiguration> platformConfig)
        {
            // The options value is read once here; later reads of Definitions reuse the aliases
            // chosen now.
            var platformConfiguration = platformConfig.Value;

            if (platformConfiguration.IsPlatformIntegrationEnabled())
            {
                // With platform integration enabled the key and name columns carry a Cloud prefix,
                // for example the tenant key is emitted as [CloudTenantId] instead of [TenantId].
                _tenantIdString = "CloudTenantId";
                _tenantNameString = "CloudTenantName";
                _organizationIdString = "CloudOrganizationId";
                _organizationNameString = "CloudOrganizationName";
            }
            else
            {
                // Without platform integration the aliases are the plain names, so the tenant key
                // column is emitted as [TenantId], the same name as the underlying table column.
                _tenantIdString = "TenantId";
                _tenantNameString = "TenantName";
                _organizationIdString = "OrganizationId";
                _organizationNameString = "OrganizationName";
            }
        }

        /// <summary>
        /// Expression-bodied, so each read builds a new list and re-interpolates all query strings;
        /// the text stays identical between reads because it depends only on constants and on
        /// aliases fixed in the constructor. Each definition receives the alias that its queries
        /// emit as the key column: the organization id alias for Db.Tenants and the tenant id alias
        /// for the rest. Queries joined to [tmcore].[Tenants] use an INNER JOIN on a grouped
        /// subquery, so a tenant with no matching rows produces no row rather than a zero count.
        /// </summary>
        public IReadOnlyList<BusinessEventDefinition> Definitions => new List<BusinessEventDefinition>
        {
            new BusinessEventDefinition(_organizationIdString)
            {
                // Db.Tenants is the only event keyed by organization: it groups [tmcore].[Tenants]
                // rows by account id and name, counting all tenants and, through the CASE sum,
                // those flagged deleted. Unlike most of the events that follow, it has no
                // @metricsDate filter, so it reflects the table at query time whatever date is
                // bound; Db.Users and the test-set assignment statistics are likewise unfiltered.
                // Because it groups by both id and name, an account whose tenants carry different
                // account names appears in more than one row.
                EventName = "Db.Tenants",
                Queries = new List<string>
                {
                    $@" SELECT 
                                    {TotalCount},
                                    SUM(CASE WHEN IsDeleted = 1 THEN 1 ELSE 0 END) AS [Deleted],
                                    [AccountId] AS [{_organizationIdString}],
                                    [AccountName] AS [{_organizationNameString}]
                                FROM [tmcore].[Tenants] WITH(NOLOCK)
                                GROUP BY [AccountId], [AccountName]"
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Users",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [U].*
                                FROM (
                                    SELECT 
                                        {TotalCount}, 
                                        {Sum("[IsActive] = 1")} AS [Active.Count],
                                        [TenantId] AS [{_tenantIdString}]
                                    FROM [tmusr].[Users] WITH(NOLOCK) GROUP BY [TenantId]
                                    ) AS [U]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK)
                                ON [T].[Id] = [U].[{_tenantIdString}]"
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Projects",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [P].*
                                FROM (
                                        SELECT 
                                            {TotalCount}, 
                                            {Created_Month_Count("Created.Month.Count")},
                                            [TenantId] AS [{_tenantIdString}]
                                        FROM [tmcore].[Projects] WITH(NOLOCK) 
                                        {WhereCreatedBeforeMetricsDate} AND [IsDeleted] = 0
                                        GROUP BY [TenantId]
                                    ) AS [P]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK)
                                ON [T].[Id] = [P].[{_tenantIdString}]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "Projects", addSoftDeleteClause: true)
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.Azure",
                Queries = new List<string>
                {
                    Query_Connector_Counts(connectorName: "AzureDevOps"),
                    $@" SELECT 
                                    {Updated_Month_Count("Used.Month.Count")},
                                    [TenantId] AS [{_tenantIdString}]
                                FROM (
                                    SELECT [ConnectionId], MAX(Updated) AS [Updated], [TenantId]
                                    FROM 
                                    (
                                        SELECT [ConnectionId], MAX([Updated]) AS [Updated], [ADOTC].[TenantId]
                                        FROM [tmcore].[TestCases] AS [TCTC] WITH(NOLOCK)
                                        JOIN [tmazdevops].[TestCases] AS [ADOTC] WITH(NOLOCK) ON [TCTC].[Id] = [ADOTC].[TmTestCaseId] 
                                        {WhereCreatedBeforeMetricsDate}
                                        GROUP BY [ConnectionId], [ADOTC].[TenantId]

                                        UNION ALL

                                        SELECT [ConnectionId], MAX([Updated]) AS [Updated], [ADOR].[TenantId]
                                        FROM [tmcore].[Requirements] AS [TMR] WITH(NOLOCK)
                                        JOIN [tmazdevops].[Requirements] AS [ADOR] WITH(NOLOCK) ON [TMR].[Id] = [ADOR].[TmRequirementId] 
                                        {WhereCreatedBeforeMetricsDate}
                                        GROUP BY [ConnectionId], [ADOR].[TenantId]
                                    ) AS allMaxUpdates 
                                    GROUP BY [ConnectionId],[TenantId]
                                ) AS maxPerConnector GROUP BY [TenantId]"
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.Jira",
                Queries = GetJiraConnectorQueries(connectorTypes: new List<string> { JiraServerConnectorName })
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.JiraCloud",
                Queries = GetJiraConnectorQueries(connectorTypes: new List<string> { JiraCloudBasicAuthConnectorName, JiraCloudOAuthConnectorName })
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.XRay",
                Queries = GetXRayConnectorQueries(XRayServerConnectorName)
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.XRayCloud",
                Queries = GetXRayConnectorQueries(XRayCloudConnectorName)
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.Redmine",
                Queries = GetRedmineConnectorQueries(RedmineConnectorName)
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Integration.ServiceNow",
                Queries = new List<string>
                {
                    Query_Connector_Counts(connectorName: "ServiceNow"),
                    $@" SELECT 
                                     {Updated_Month_Count("Used.Month.Count")},
                                     [TenantId] AS [{_tenantIdString}]
                                FROM (
                                    SELECT [ConnectionId], MAX(Updated) AS [Updated], [TenantId]
                                    FROM 
                                    (
                                       SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TMTC].[TenantId]
                                       FROM [tmcore].[TestCases] AS [TMTC] WITH(NOLOCK)
                                       INNER JOIN [tmsnow].[TestCases] AS [SNTC] WITH(NOLOCK) ON [TMTC].[Id] = [SNTC].[TmTestCaseId] 
                                       {WhereCreatedBeforeMetricsDate}                               
                                       GROUP BY [ConnectionId], [TMTC].[TenantId]
                               
                                       UNION ALL
                               
                                       SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TMTE].[TenantId]
                                       FROM [tmcore].[TestExecutions] AS [TMTE] WITH(NOLOCK)
                                       INNER JOIN [tmsnow].[TestExecutions] AS [SNTE] WITH(NOLOCK) ON [TMTE].[Id] = [SNTE].[TmTestExecutionId]
                                       {WhereCreatedBeforeMetricsDate}                               
                                       GROUP BY [ConnectionId], [TMTE].[TenantId]
                               
                                       UNION ALL
                               
                                       SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TMRQ].[TenantId]
                                       FROM [tmcore].[Requirements] AS [TMRQ] WITH(NOLOCK)
                                       INNER JOIN [tmsnow].[Requirements] AS [SNRQ] WITH(NOLOCK) ON [TMRQ].[Id] = [SNRQ].[TmRequirementId] 
                                       {WhereCreatedBeforeMetricsDate}                               
                                       GROUP BY [ConnectionId], [TMRQ].[TenantId]
                                    ) AS subQuery
                                    GROUP BY [ConnectionId], [TenantId]
                                 ) AS maxPerConnector GROUP BY [TenantId]"
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Requirements",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [D].*
                                FROM (
                                      SELECT 
                                        {TotalCount},
                                        {Created_Month_Count("Created.Month.Count")},
                                        [TenantId] AS [{_tenantIdString}]
                                      FROM [tmcore].[Requirements] AS [R] WITH(NOLOCK)
                                      {WhereCreatedBeforeMetricsDate}
                                      GROUP BY [TenantId]
                                    ) AS [D]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [D].[{_tenantIdString}]",
                    $@" SELECT 
                                    MAX(subCount) AS [PerProject.Max],
                                    AVG(subCount) AS [PerProject.Avg],
                                    [TenantId] AS [{_tenantIdString}]
                                FROM (SELECT Count(*) AS [subCount], [TenantId] FROM [tmcore].[Requirements] WITH(NOLOCK) 
                                       {WhereCreatedBeforeMetricsDate}                               
                                       GROUP BY [ProjectId], [TenantId]
                                    ) AS Result GROUP BY [TenantId]",
                    $@" SELECT
                                    COUNT(*) AS [Azure.Count],
                                    {Created_Month_Count("Azure.Created.Month.Count")},
                                    {Updated_Month_Count("Azure.Updated.Month.Count")},
                                    [TMREQ].[TenantId] AS [{_tenantIdString}]
                                FROM [tmazdevops].[Requirements] AS [ADOREQ] WITH(NOLOCK)
                                INNER JOIN [tmcore].[Requirements] AS [TMREQ] WITH(NOLOCK) ON [TMREQ].[Id] = [ADOREQ].[TmRequirementId]
                                {WhereCreatedBeforeMetricsDate} GROUP BY [TMREQ].[TenantId]",
                    $@" SELECT
                                    COUNT(*) AS [ServiceNow.Count],
                                    {Created_Month_Count("ServiceNow.Created.Month.Count")},
                                    {Updated_Month_Count("ServiceNow.Updated.Month.Count")},
                                    [TMREQ].[TenantId] AS [{_tenantIdString}]
                                FROM [tmsnow].[Requirements] AS [SNREQ] WITH(NOLOCK)
                                JOIN [tmcore].[Requirements] AS [TMREQ] WITH(NOLOCK) ON [TMREQ].[Id] = [SNREQ].[TmRequirementId]
                                {WhereCreatedBeforeMetricsDate} GROUP BY [TMREQ].[TenantId]",
                    $@" SELECT
                                    COUNT(*) AS [Jira.Count],
                                    {Created_Month_Count("Jira.Created.Month.Count")},
                                    {Updated_Month_Count("Jira.Updated.Month.Count")},
                                    [TMREQ].[TenantId] AS [{_tenantIdString}]
                                FROM [tmjira].[Requirements] AS [JRREQ] WITH(NOLOCK)
                                JOIN [tmcore].[Requirements] AS [TMREQ] WITH(NOLOCK) ON [TMREQ].[Id] = [JRREQ].[TmRequirementId]
                                {WhereCreatedBeforeMetricsDate} GROUP BY [TMREQ].[TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "Requirements")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.TestCases",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [D].*
                                FROM (
                                      SELECT 
                                        {TotalCount},
                                        {Created_Month_Count("Created.Month.Count")},
                                        {Sum("[AutomationId] is NOT NULL")} AS [Automated.Count],
                                        {Sum("[AutomationId] is NULL")} AS [NotAutomated.Count],
                                        [TenantId] AS [{_tenantIdString}]
                                      FROM [tmcore].[TestCases] WITH(NOLOCK)
                                      {WhereCreatedBeforeMetricsDate}
                                      GROUP BY [TenantId]
                                    ) AS [D]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [D].[{_tenantIdString}]",
                    $@" SELECT 
                                    MAX(subCount) AS [PerProject.Max],
                                    AVG(subCount) AS [PerProject.Avg],
                                    [TenantId] AS [{_tenantIdString}]
                                FROM 
                                    (
                                        SELECT 
                                            Count(*) AS [subCount], 
                                            [TenantId] 
                                        FROM [tmcore].[TestCases] WITH(NOLOCK)
                                        {WhereCreatedBeforeMetricsDate} 
                                        GROUP BY [ProjectId], [TenantId]
                                    ) AS Result GROUP BY [TenantId]",
                    $@" SELECT
                                    COUNT (StepCount) AS [Manual.Count],
                                    {Sum("[AutomationId] is not NULL")}  AS [Hybrid.Count],
                                    ROUND(AVG(CAST(stepCount AS float)), 2) AS [Steps.Avg],
                                    [TenantId] AS [{_tenantIdString}]
                                FROM (
                                    SELECT 
                                        [TestCaseId], 
                                        [AutomationId], 
                                        COUNT (*) AS [StepCount],
                                        [TC].[TenantId]
                                    FROM [tmcore].[TestCases] AS [TC] WITH(NOLOCK)
                                    INNER JOIN [tmcore].[TestSteps] AS [TS] WITH(NOLOCK) ON [TS].[TestCaseId] = [TC].[Id]
                                    {WhereCreatedBeforeMetricsDate} 
                                    GROUP BY [TestCaseId], [AutomationId], [TC].[TenantId]
                                ) AS Result GROUP BY [TenantId]",
                    $@" SELECT 
                                    COUNT (withTc) AS [WithTaskCapture.Count],
                                    [TenantId] AS [{_tenantIdString}]
                                FROM (
                                    SELECT 
                                        [TC].[Id] AS [withTc],
                                        [TC].[TenantId]
                                    FROM [tmcore].[TestCases] AS [TC] WITH(NOLOCK)
                                    INNER JOIN [tmatt].[Attachments] AS [TMATT] WITH(NOLOCK) ON [TMATT].[ObjectId] = [TC].[Id] 
                                    WHERE [TMATT].[Created] <= @metricsDate
                                    AND [TMATT].[Source] = {(int)AttachmentSource.TaskCapture} --TaskCapture
                                    GROUP BY [TC].[Id], [TC].[TenantId]
                                ) AS RESULT GROUP BY [TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "TestCases")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.TestSets",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], TS.*
                                FROM (
                                      SELECT 
                                            {TotalCount},
                                            {Created_Month_Count("Created.Month.Count")},
                                            {Sum("[ExternalTestSetId] IS NULL")} AS [Local.Count],
                                            {Sum("[ExternalTestSetId] IS NOT NULL")} AS [External.Count],
                                            [TenantId] AS [{_tenantIdString}]
                                      FROM [tmcore].[TestSets] WITH(NOLOCK)
                                      {WhereCreatedBeforeMetricsDate}
                                      GROUP BY [TenantId]
                                    ) AS [TS]
                                INNER JOIN [tmcore].Tenants AS [T] WITH(NOLOCK) ON [T].[Id] = [TS].[{_tenantIdString}]",
                    $@" SELECT
                                    MAX([subCount]) AS [TestCaseCount.Max], 
                                    ROUND(AVG([subCount]), 2) AS [TestCaseCount.Avg],
                                    [TenantId] AS [{_tenantIdString}]
                                FROM (
                                    SELECT 
                                          CAST(COUNT(*) AS float) AS [subCount],
                                          [TenantId]
                                    FROM [tmcore].[TestSetTestCaseAssignments] WITH(NOLOCK)
                                    GROUP BY [TestSetId], [TenantId]
                                ) AS subQuery GROUP BY [TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "TestSets")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.TestExecutions",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [TE].*
                                FROM (
                                        SELECT 
                                             {TotalCount},
                                             {Created_Month_Count("Created.Month.Count")},
                                             [TenantId] AS [{_tenantIdString}]
                                        FROM [tmcore].[TestExecutions] WITH(NOLOCK)
                                        {WhereCreatedBeforeMetricsDate}  
                                        GROUP BY [TenantId]
                                     ) AS [TE]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [TE].[{_tenantIdString}]",
                    $@" WITH TestExecutions AS (
                               SELECT
                                    -- All Time Data
                                    COUNT(*) AS [Finished.Count],
                                    ROUND(SUM(ExecutionTime), 2) AS [ExecutionTime.Sum],                                                                
    
                                    -- Monthly Data
                                    {Created_Month_Count("Finished.Count.Month")},
                                    ROUND(SUM(CASE WHEN [Created] >= @monthAgo AND [Created] <= @metricsDate THEN ExecutionTime ELSE 0 END), 2) AS [ExecutionTime.Sum.Month],
                                    [TenantId]
                                FROM  (
                                    SELECT 
                                        [Created], 
                                        DATEDIFF(SECOND, [ExecutionStart], [ExecutionFinished]) / 60.0 AS [ExecutionTime],
                                        [TenantId]
                                    FROM [tmcore].[TestExecutions] WITH(NOLOCK)
                                    {WhereCreatedBeforeMetricsDate}
                                    AND [Status] = {(int)TestExecutionStatus.Finished} 
                                    AND ExecutionType = {(int)ExecutionType.Automated}
                                ) AS FinishedTestExecutions GROUP BY [TenantId]
                            ), ---- Common Table Expression For Test Executions finished here.
                             TestCaseLogs AS (
                                SELECT
                                    COUNT(*) AS [TestCaseLogs.Count.Total],
                                    {Sum("(TE.[Created] BETWEEN @monthAgo AND @metricsDate)")} AS [TestCaseLogs.Count.Month],
                                    [TCL].[TenantId]
                                FROM [tmcore].[TestCaseLogs] AS [TCL] WITH(NOLOCK)
                                INNER JOIN [tmcore].[TestExecutions] AS [TE] WITH(NOLOCK) ON [TE].[Id] = [TCL].[TestExecutionId]
                                {WhereCreatedBeforeMetricsDate} 
                                AND ([TE].[Status] = {(int)TestExecutionStatus.Finished} AND [TE].[ExecutionType] = {(int)ExecutionType.Automated}) 
                                AND ([TCL].[ExecutionEnd] IS NOT NULL)
                                GROUP BY [TCL].[TenantId]
                            )---- Common Table Expression For Test Case Logs finished here.
                            ---- Combining results from two CTEs to calculate average time per test case log.
                            SELECT 
                                [TE].[Finished.Count], 
                                [TE].[ExecutionTime.Sum], 
                                [TE].[Finished.Count.Month], 
                                [TE].[ExecutionTime.Sum.Month], 
                                [TCL].[TestCaseLogs.Count.Total],
                                [TCL].[TestCaseLogs.Count.Month],
                                ISNULL(ROUND([TE].[ExecutionTime.Sum]/NULLIF([TCL].[TestCaseLogs.Count.Total], 0), 2), 0) AS [ExecutionTime.PerTestCaseLog.Avg.Overall],
                                ISNULL(ROUND([TE].[ExecutionTime.Sum.Month]/NULLIF([TCL].[TestCaseLogs.Count.Month], 0), 2), 0) AS [ExecutionTime.PerTestCaseLog.Avg.Month],
                                [TE].[TenantId] AS [{_tenantIdString}]
                            FROM [TestExecutions] AS [TE]
                            INNER JOIN [TestCaseLogs] AS [TCL] ON [TCL].[TenantId] = [TE].[TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "TestExecutions")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.TestCaseLogs",
                Queries = new List<string>
                {
                    $@" WITH TestCaseLogsCTE AS (
                                SELECT
                                    COUNT(*) AS [Count.Total],
                                    {Sum("(TE.[Created] BETWEEN @monthAgo AND @metricsDate)")} AS [Count.Month],
                                    {Sum("TCL.HasError = 1")} AS [Count.HasError.Total],
                                    {Sum("(TE.[Created] BETWEEN @monthAgo AND @metricsDate) AND TCL.HasError = 1")} AS [Count.HasError.Month],
                                    {Sum($"TE.ExecutionType = {(int)ExecutionType.Automated}")} AS [Count.Automated.Total],
                                    {Sum($"(TE.[Created] BETWEEN @monthAgo AND @metricsDate) AND TE.ExecutionType = {(int)ExecutionType.Automated}")} AS [Count.Automated.Month],
                                    {Sum($"TCL.HasError = 1 AND TE.ExecutionType = {(int)ExecutionType.Automated}")} AS [Count.Automated.HasError.Total],
                                    {Sum($"(TE.[Created] BETWEEN @monthAgo AND @metricsDate) AND TCL.HasError = 1 AND TE.ExecutionType = {(int)ExecutionType.Automated}")} AS [Count.Automated.HasError.Month],
                                    [TCL].[TenantId]
                                FROM [tmcore].[TestCaseLogs] AS [TCL] WITH(NOLOCK)
                                JOIN [tmcore].[TestExecutions] AS [TE] WITH(NOLOCK) ON [TE].[Id] = [TCL].[TestExecutionId]
                                {WhereCreatedBeforeMetricsDate} AND (([TCL].[ExecutionEnd] IS NOT NULL AND [TCL].[HasError] = 0) OR ([TCL].[HasError] = 1))
                                GROUP BY [TCL].[TenantId]
                            )
                            SELECT 
                                [Count.Total], 
                                [Count.Month],
                                [Count.HasError.Total],
                                [Count.HasError.Month],
                                [Count.Automated.Total],
                                [Count.Total] - [Count.Automated.Total] AS [Count.Manual.Total],
                                [Count.Automated.Month],
                                [Count.Month] - [Count.Automated.Month] AS [Count.Manual.Month],
                                [Count.Automated.HasError.Total],
                                [Count.HasError.Total] - [Count.Automated.HasError.Total] AS [Count.Manual.HasError.Total],
                                [Count.Automated.HasError.Month],
                                [Count.HasError.Month] - [Count.Automated.HasError.Month] AS [Count.Manual.HasError.Month],
                                [TenantId] AS [{_tenantIdString}],
                                [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}]
                            FROM TestCaseLogsCTE AS [CTE]
                            INNER JOIN [tmcore].[Tenants] AS [T] ON [T].[Id] = [CTE].[TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "TestCaseLogs", dateColumn: "ExecutionStart")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Defects",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [D].*
                                FROM (
                                      SELECT 
                                          {TotalCount},
                                          {Created_Month_Count("Created.Month.Count")},
                                          [TenantId] AS [{_tenantIdString}]
                                      FROM [tmcore].[Defects] WITH(NOLOCK)
                                      {WhereCreatedBeforeMetricsDate}  
                                      GROUP BY [TenantId]
                                    ) AS [D]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [D].[{_tenantIdString}]",
                    $@" SELECT
                                    COUNT(*) AS [Jira.Count],
                                    {Created_Month_Count("Jira.Created.Month.Count")},
                                    {Updated_Month_Count("Jira.Updated.Month.Count")},
                                    [TM].[TenantId] AS [{_tenantIdString}]
                                FROM [tmjira].[Defects] AS [JIRA] WITH(NOLOCK)
                                JOIN [tmcore].[Defects] AS [TM] WITH(NOLOCK) ON [TM].[Id] = [JIRA].[TmDefectId]
                                {WhereCreatedBeforeMetricsDate}
                                GROUP BY [TM].[TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "Defects")
                }
            },
            new BusinessEventDefinition(_tenantIdString)
            {
                EventName = "Db.Labels",
                Queries = new List<string>
                {
                    $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [L].*
                                FROM (
                                      SELECT 
                                         {TotalCount},
                                         {Created_Month_Count("Created.Month.Count")},
                                         COUNT(DISTINCT(ObjectId)) AS [ObjectWithLabels.Count],
                                         [TenantId] AS [{_tenantIdString}]
                                      FROM [tmcore].[ObjectLabels] WITH(NOLOCK)
                                      {WhereCreatedBeforeMetricsDate}
                                      GROUP BY [TenantId]
                                    ) AS [L]
                                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [L].[{_tenantIdString}]",
                    $@" SELECT 
                                     Count(*) AS [ObjectsAvailable.Count],
                                     {Created_Month_Count("ObjectsAvailable.Month.Count")},
                                     [TenantId] AS [{_tenantIdString}]
                                FROM (
                                     SELECT [Created], [TenantId] FROM [tmcore].[Requirements] WITH(NOLOCK) {WhereCreatedBeforeMetricsDate}
                                     UNION ALL
                                     SELECT [Created], [TenantId] FROM [tmcore].[TestCases] WITH(NOLOCK) {WhereCreatedBeforeMetricsDate}
                                     UNION ALL
                                     SELECT [Created], [TenantId] FROM [tmcore].[TestSets] WITH(NOLOCK) {WhereCreatedBeforeMetricsDate}
                                ) allObjects GROUP BY [TenantId]",
                    Query_Created_LastDay_From_MetricDate_Count(tableName: "ObjectLabels")
                }
            }

        }.AsReadOnly();

        public IDictionary<string, object> GetSqlParameters(DateTime metricsDate) =>
            new Dictionary<string, object>
            {
                { "@metricsDate", metricsDate.Date },
                { "@monthAgo", metricsDate.Date.AddMonths(-1) }
            };

        private string Query_Created_LastDay_From_MetricDate_Count(string tableName, string schema = "tmcore", string dateColumn = "Created", bool addSoftDeleteClause = false) =>
            $@"SELECT 
                    COUNT(1) as [Created.LastDay.Count], 
                    [TenantId] AS [{_tenantIdString}]
               FROM [{schema}].[{tableName}] WITH(NOLOCK)
               WHERE ([{dateColumn}] BETWEEN DATEADD(day, -1, @metricsDate) AND @metricsDate)
               {(addSoftDeleteClause ? " AND [IsDeleted] = 0" : string.Empty)}
               GROUP BY [TenantId]";
        private static string Created_Month_Count(string propertyName = "Created.Month.Count") => $"SUM(CASE WHEN [Created] >= @monthAgo AND [Created] <= @metricsDate THEN 1 ELSE 0 END) AS [{propertyName}]";
        /// <summary>
        /// Applies the same window test to [Updated] instead of [Created]. The connector usage
        /// queries apply it to each connection's latest update, so Used.Month.Count is the number
        /// of connections touched within the month. The per-integration requirement and defect
        /// queries apply it to each linked row.
        /// </summary>
        private static string Updated_Month_Count(string propertyName = "Updated.Month.Count") => $"SUM(CASE WHEN [Updated] >= @monthAgo AND [Updated] <= @metricsDate THEN 1 ELSE 0 END) AS [{propertyName}]";
        /// <summary>
        /// Turns a boolean SQL condition into a row count without an alias, so callers append AS; a
        /// condition that evaluates to UNKNOWN, such as a comparison involving NULL, adds 0 because
        /// CASE WHEN matches only TRUE. Db.TestCaseLogs builds eight such counts and derives the
        /// manual figures by subtraction. For example, Count.Total 10 with Count.Automated.Total 7
        /// gives Count.Manual.Total 3, so every log whose execution type is not the automated value
        /// is counted as manual.
        /// </summary>
        private static string Sum(string condition) => $"SUM(CASE WHEN {condition} THEN 1 ELSE 0 END)";

        private string Query_Connector_Counts(string connectorName) =>
            $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [C].*
                FROM (
                      SELECT 
                            {TotalCount},
                            {Created_Month_Count("Created.Month.Count")},
                            [TenantId] AS [{_tenantIdString}]
                      FROM [tmcore].[Connectors] WITH(NOLOCK)
                      {WhereCreatedBeforeMetricsDate}  
                      AND [Type] = '{connectorName}' 
                      AND [IsDeleted] = 0
                      GROUP BY [TenantId]
                    ) AS [C]
                INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [C].[{_tenantIdString}]";

        /// <summary>
        /// Returns two queries: connector counts for the listed types, and Used.Month.Count. The
        /// usage query first takes, per connection and tenant, the latest [Updated] among linked
        /// defects and, separately, among linked requirements. It joins [Connectors] to keep only
        /// the listed types, because both Jira events read the same [tmjira] tables. It then takes
        /// the maximum again per connection, so a connection used by both kinds counts once.
        /// Example: with a latest defect update 40 days ago and a latest requirement update 5 days
        /// ago, the maximum is 5 days ago and the connection counts 1.
        /// </summary>
        private List<string> GetJiraConnectorQueries(List<string> connectorTypes)
        {
            // Joined once and reused in both IN (...) filters, so the count query and the usage
            // query always cover the same connector types.
            var connectorTypeString = connectorTypes.JoinWithSingleQuotes(",");

            // The first query matches Query_Connector_Counts except for the IN filter; the second
            // has no Tenants join, so it returns only the usage count and the tenant key.
            return new List<string>
            {
                $@" Select [T].[TenantName] AS [{_tenantNameString}], [T].[AccountId] AS [{_organizationIdString}], [T].[AccountName] AS [{_organizationNameString}], [C].*
                    FROM (
                          SELECT 
                              {TotalCount},
                              {Created_Month_Count("Created.Month.Count")} ,
                              [TenantId] AS [{_tenantIdString}]
                          FROM [tmcore].[Connectors] WITH(NOLOCK) {WhereCreatedBeforeMetricsDate}  
                          AND [Type] IN ({connectorTypeString})
                          AND [IsDeleted] = 0
                          GROUP BY [TenantId]
                        ) AS [C]
                    INNER JOIN [tmcore].[Tenants] AS [T] WITH(NOLOCK) ON [T].[Id] = [C].[{_tenantIdString}]",

                $@" SELECT
                           {Updated_Month_Count("Used.Month.Count")},
                           [TenantId] AS [{_tenantIdString}]
                    FROM (
                        SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TenantId]
                        FROM (
                            SELECT [ConnectionId], MAX([CD].[Updated]) AS [Updated], [CD].[TenantId]
                            FROM [tmcore].[Defects] AS [CD] WITH(NOLOCK)
                            INNER JOIN [tmjira].[Defects] AS [JD] WITH(NOLOCK) ON [CD].[Id] = [JD].[TmDefectId] 
                            INNER JOIN [tmcore].[Connectors] AS [TC] WITH(NOLOCK) ON [TC].[Id] = [JD].[ConnectionId]
                            WHERE [CD].[Created] <= @metricsDate AND [TC].[Type] IN ({connectorTypeString})
                            GROUP BY [ConnectionId], [CD].[TenantId]

                            UNION ALL

                            SELECT [ConnectionId], MAX([CR].[Updated]) AS [Updated], [CR].[TenantId]
                            FROM [tmcore].[Requirements] AS [CR] WITH(NOLOCK)
                            INNER JOIN [tmjira].[Requirements] AS [JR] WITH(NOLOCK) ON [CR].[Id] = [JR].[TmRequirementId]
                            INNER JOIN [tmcore].[Connectors] AS [TC] WITH(NOLOCK) ON [TC].[Id] = [JR].[ConnectionId]
                            WHERE [CR].[Created] <= @metricsDate AND [TC].[Type] IN ({connectorTypeString})
                            GROUP BY [ConnectionId], [CR].[TenantId]
                        ) AS allMaxUpdates 
                        GROUP BY [ConnectionId], [TenantId]
                ) AS maxPerConnector GROUP BY [TenantId]"
            };
        }

        private List<string> GetXRayConnectorQueries(string connectorTypeString) => new List<string>
        {
            Query_Connector_Counts(connectorTypeString),
            $@" SELECT 
                         {Updated_Month_Count("Used.Month.Count")},
                         [TenantId] AS [{_tenantIdString}]
                    FROM 
                    (
                        SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TenantId]
                        FROM 
                        (
                           SELECT [ConnectionId], MAX([TMTC].[Updated]) AS [Updated], [TMTC].[TenantId]
                           FROM [tmcore].[TestCases] AS [TMTC] WITH(NOLOCK)
                           INNER JOIN [tmxray].[TestCases] AS [XRTC] WITH(NOLOCK) ON [TMTC].[Id] = [XRTC].[TmTestCaseId]
                           INNER JOIN [tmcore].[Connectors] AS [TMCO] WITH(NOLOCK) ON [TMCO].[Id] = [XRTC].[ConnectionId]
                           WHERE [TMTC].[Created] <= @metricsDate AND [TMCO].[Type] = '{connectorTypeString}'
                           GROUP BY [ConnectionId], [TMTC].[TenantId]

                           UNION ALL

                           SELECT [ConnectionId], MAX([TMTE].[Updated]) AS [Updated], [TMTE].[TenantId]
                           FROM [tmcore].[TestExecutions] AS [TMTE] WITH(NOLOCK)
                           INNER JOIN [tmxray].[TestExecutions] AS [XRTE] WITH(NOLOCK) ON [TMTE].[Id] = [XRTE].[TmTestExecutionId]
                           INNER JOIN [tmcore].[Connectors] AS [TMCO] WITH(NOLOCK) ON [TMCO].[Id] = [XRTE].[ConnectionId]
                           WHERE [TMTE].[Created] <= @metricsDate AND [TMCO].[Type] = '{connectorTypeString}'
                           GROUP BY [ConnectionId], [TMTE].[TenantId]
                        ) AS allUpdates
                        GROUP BY [ConnectionId], [TenantId]
                    ) AS maxPerConnector GROUP BY [TenantId]"
                    
        };

        /// <summary>
        /// Redmine usage reads only requirements linked through [tmredmine]. With a single source,
        /// the inner GROUP BY already yields one row per connection and tenant, so the outer MAX
        /// leaves each latest update unchanged before the month test counts connections per tenant.
        /// </summary>
        private List<string> GetRedmineConnectorQueries(string connectorTypeString) => new List<string>
        {
            Query_Connector_Counts(connectorTypeString),

            $@" SELECT 
                          {Updated_Month_Count("Used.Month.Count")},
                          [TenantId] AS [{_tenantIdString}]
                    FROM (
                        SELECT [ConnectionId], MAX([Updated]) AS [Updated], [TenantId]
                        FROM (
                            SELECT [ConnectionId], MAX([TMR].[Updated]) AS [Updated], [TMR].[TenantId]
                            FROM [tmcore].[Requirements] AS [TMR] WITH(NOLOCK)
                            INNER JOIN [tmredmine].[Requirements] AS [RDR] WITH(NOLOCK) ON [TMR].[Id] = [RDR].[TmRequirementId]
                            INNER JOIN [tmcore].[Connectors] AS [TMC] WITH(NOLOCK) ON [TMC].[Id] = [RDR].[ConnectionId]
                            WHERE [TMR].[Created] <= @metricsDate AND [TMC].[Type] = '{connectorTypeString}'
                            GROUP BY [ConnectionId], [TMR].[TenantId]
                        ) AS allUpdates
                        GROUP BY [ConnectionId], [TenantId]
                    ) AS maxPerConnector GROUP BY [TenantId]"
        };
    }

}
