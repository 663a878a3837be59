/*
 * Maps one qTest connection, meaning its server, credentials, tokens and sync settings, to a row
 * of the Connections table, scoped by tenant and Test Manager project.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

namespace UiPath.TestManagementHub.Qtest.Connector.Domain;

[Table("Connections")]
public class QtestConnectionEntity : IConnectionEntity, ITenantAware, IConnectorProjectAware
{
    [Column("Id")]
    public Guid Id { get; set; }
    [Column("Token")]
    public string Token { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("ProjectId")]
    public string ProjectId { get; set; }

    [Column("ServerUrl")]
    public string ServerUrl { get; set; }

    /// <summary>
    /// The property is named Username, but the column is UserName.
    /// </summary>
    [Column("UserName")]
    public string Username { get; set; }

    [Column("Password")]
    public string Password { get; set; }

    /// <summary>
    /// Holds one field type as a JSON string, produced and read by ToDefectTypeString and
    /// ToDefectTypeObject.
    /// </summary>
    [Column("DefectType")]
    public string DefectType { get; set; }

    /// <summary>
    /// Holds a JSON array of field types, produced and read by ToRequirementTypesString and
    /// ToRequirementTypesObject.
    /// </summary>
    [Column("RequirementTypes")]
    public string RequirementTypes { get; set; }

    [Column("AccessToken")]
    public string AccessToken { get; set; }

    [Column("RefreshToken")]
    public string RefreshToken { get; set; }
    
    /// <summary>
    /// The property name differs from its column, ManageTestsInQtest.
    /// </summary>
    [Column("ManageTestsInQtest")]
    public bool ManageTestCasesInQTest { get; set; }
}
