/*
 * Lists user credentials read from JSON as a Users array; each entry maps the JSON key Username
 * onto the UserName property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class IntegrationTestUsersConfiguration
{
    #region Properties
    [JsonProperty(nameof(Users))]
    public List<UsersConfiguration> Users { get; set; }
    #endregion
}

public class UsersConfiguration
{
    #region Properties
    [JsonProperty("Username")]
    public string UserName { get; set; }

    [JsonProperty(nameof(Password))]
    public string Password { get; set; }
    #endregion
}
