/*
 * JSON payload pairing one user id with a list of group ids under the keys userId and groupIds.
 */
namespace UiPath.Platform.Rbac.Service.DTOs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


public class MembershipCommand
{
    public MembershipCommand()
    {
    }

    [JsonProperty("userId")]
    public Guid UserId { get; set; }

    [JsonProperty("groupIds")]
    public IEnumerable<Guid> GroupIds { get; set; }
}
