/*
 * Binds the database connection settings from JSON. The section counts as empty when
 * ConnectionStrings is null or its single connection string is null or empty.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class DatabaseConfiguration 
{
    #region Properties

    [JsonProperty(nameof(ConnectionStrings))]
    public ConnectionStrings ConnectionStrings { get; set; }

    #endregion


    #region Methods

    public bool IsEmptyOrDefault() =>
        ConnectionStrings is null || ConnectionStrings.IsEmptyOrDefault();


    #endregion
}

public class ConnectionStrings
{
    #region Properties
    private string _connectionString;

    [JsonProperty("testmanagementhub")]
    public string TestManagementHub
    {
        get => _connectionString;
        // Every assigned value, including one set during deserialization, passes through
        // ConnectionStringHelper before it is stored, so the getter and IsEmptyOrDefault see the
        // processed string.
        set =>
            _connectionString
                = Helper.ConnectionStringHelper.HandleEncryptOptionForConnectionString(value);
    }
    #endregion
    #region Methods

    public bool IsEmptyOrDefault() => string.IsNullOrEmpty(TestManagementHub);
    

    #endregion
}
