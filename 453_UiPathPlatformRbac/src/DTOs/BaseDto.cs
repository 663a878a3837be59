using newton=Newtonsoft.Json;

namespace UiPath.Platform.Rbac.DTOs;

/// <summary>
/// Base Dto for all Dtos that we will create.
/// Containing all the extra data that the API endpoints needs.
/// </summary>
public class BaseDto
{
    /// <summary>
    /// Id of where the resource will be assigned.
    /// </summary>
    [newton.JsonProperty("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Id of tenant where ... was created.
    /// </summary>
    [newton.JsonProperty("tenantId")]
    public virtual Guid TenantId { get; set; }

    /// <summary>
    /// DateTime of when this was created.
    /// </summary>
    [newton.JsonProperty("created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// User Id of who created the ...
    /// </summary>
    [newton.JsonProperty("createdBy")]
    public virtual Guid? CreatedBy { get; set; }

    /// <summary>
    /// Datetime of when the ... was updated.
    /// </summary>
    [newton.JsonProperty("updated")]
    public DateTime Updated { get; set; }

    /// <summary>
    /// User id of who updated ...
    /// </summary>
    [newton.JsonProperty("updatedBy")]
    public virtual Guid? UpdatedBy { get; set; }

    /// <summary>
    /// If this ... was deleted - logical delete
    /// </summary>
    [newton.JsonProperty("isDeleted")]
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Datetime of when the user deleted the ...
    /// </summary>
    [newton.JsonProperty("deleted")]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// User id of who deleted the ...
    /// </summary>
    [newton.JsonProperty("deletedBy")]
    public Guid? DeletedBy { get; set; }
}
