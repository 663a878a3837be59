/*
 * Holds a Protected flag plus a username and password for the Swagger documentation, defaulting to
 * off and empty.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class SwaggerDocConfiguration
{
    private const bool ProtectedDefaultValue = false;
    private const string UsernameDefaultValue = "";
    private const string PasswordDefaultValue = "";
    
    [DefaultValue(ProtectedDefaultValue)]
    [JsonProperty("Protected", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool Protected { get; set; } = false;
    
    [DefaultValue(UsernameDefaultValue)]
    [JsonProperty("Username", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Username { get; set; } = "";
    
    [DefaultValue(PasswordDefaultValue)]
    [JsonProperty("Password", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Password { get; set; } = "";
    
    /// <summary>
    /// Null and empty credentials both count as default here, while Protected set to true makes the
    /// result false even with no username or password.
    /// </summary>
    public bool IsEmptyOrDefault() => !Protected && string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password);
}
