/*
 * Maps one row of the Connections table: a Jira connection's server and web URLs, credentials and
 * tokens, Jira project key, defect type and type name, plus the test-management project and tenant
 * it belongs to. Implementing the connection, tenant and project-aware interfaces lets code
 * written against those interfaces handle it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Domain;

[Table("Connections")]
public class JiraConnectionEntity : IConnectionEntity, ITenantAware, IConnectorProjectAware
{
    [Column("Id")] public Guid Id { get; set; }

    [Column("ServerUrl")] public string ServerUrl { get; set; }

    [Column("WebUrl")] public string WebUrl { get; set; }

    /// <summary>
    /// The property is spelled Username, but the column it maps to is spelled UserName.
    /// </summary>
    [Column("UserName")] public string Username { get; set; }

    [Column("Password")] public string Password { get; set; }

    [Column("ProjectKey")] public string ProjectKey { get; set; }

    [Column("TmProjectId")] public Guid TmProjectId { get; set; }

    [Column("Token")] public string Token { get; set; }

    [Column("DefectType")] public string DefectType { get; set; }

    [Column("EncryptionType")] public EncryptionType EncryptionType { get; set; }

    [Column("TenantId")] public Guid TenantId { get; set; }

    [Column("CloudApiToken")] public string CloudApiToken { get; set; }

    [Column("Type")] public string Type { get; set; }
}
