namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    /// <summary>
    /// Class that defines the database tables used by the jira connector.
    /// </summary>
    public static class MigrationConfig
    {
        /// <summary>
        /// The connectors schema.
        /// </summary>
        public const string SCHEMA = "tmjira";
        /// <summary>
        /// The connection table.
        /// </summary>
        public const string TABLE_CONNECTIONS = "Connections";
        /// <summary>
        /// The requirement table.
        /// </summary>
        public const string TABLE_REQUIREMENTS = "Requirements";
        /// <summary>
        /// The defects table.
        /// </summary>
        public const string TABLE_DEFECTS = "Defects";
        /// <summary>
        /// The defect requirements table.
        /// </summary>
        public const string TABLE_DEFECT_REQUIREMENT = "DefectRequirements";
        /// <summary>
        /// The background tasks
        /// </summary>
        public const string TABLE_BACKGROUNDTASKS = "BackgroundTasks";
        /// <summary>
        /// The secret table.
        /// </summary>
        public const string TABLE_CONNECTION_SECRETS = "ConnectionSecrets";
        /// <summary>
        /// The unique constrain token.
        /// </summary>
        public const string UNIQUE_CONSTRAINT_TOKEN = "UC_Token";
        /// <summary>
        /// The password column.
        /// </summary>
        public const string COLUMN_PASSWORD = "Password";
        /// <summary>
        /// The username column.
        /// </summary>
        public const string COLUMN_USERNAME = "UserName";
        /// <summary>
        /// The token column.
        /// </summary>
        public const string COLUMN_TOKEN = "Token";
        /// <summary>
        /// The secret column.
        /// </summary>
        public const string COLUMN_SECRET = "Secret"; 

        /// <summary>
        /// The Jira Cloud API token 
        /// </summary>
        public const string ColumnCloudApiToken = "CloudApiToken";
    }
}
