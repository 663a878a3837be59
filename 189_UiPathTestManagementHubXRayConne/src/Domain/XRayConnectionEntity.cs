/*
 * Entity mapped by data annotations onto the Connections table, one row per connection. It holds
 * the connection's key, URLs, credential fields, project references, tenant and connector type. It
 * implements the connection, tenant and connector-project interfaces, so shared code typed on
 * those interfaces can read it. Every string except Token is nullable, so a row may fill only some
 * of the credential fields.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Domain;

[Table("Connections")]
public class XRayConnectionEntity : IConnectionEntity,  ITenantAware, IConnectorProjectAware
{
    [Column("Id")] 
    public Guid Id { get; set; }

    [Column("ServerUrl")] 
    public string? ServerUrl { get; set; }
    
    [Column("WebUrl")] 
    public string? WebUrl { get; set; }
    
    /// <summary>
    /// The property is Username but the column is UserName, so keep the attribute if the property
    /// is renamed.
    /// </summary>
    [Column("UserName")] 
    public string? Username { get; set; }
    
    [Column("Password")] 
    public string? Password { get; set; }
    
    [Column("CloudApiToken")] 
    public string? CloudApiToken { get; set; }
    
    [Column("ClientId")] 
    public string? ClientId { get; set; }
    
    [Column("ClientSecret")] 
    public string? ClientSecret { get; set; }

    [Column("ProjectKey")] 
    public string? ProjectKey { get; set; }
    
    [Column("TmProjectId")] 
    public Guid TmProjectId { get; set; }

    [Column("Token")]
    public string Token { get; set; }
    
    [Column("EncryptionType")]
    public EncryptionType EncryptionType { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    [Column("Type")]
    public ConnectorType Type { get; set; }
}
