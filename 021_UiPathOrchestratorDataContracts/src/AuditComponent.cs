namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Area of the product that an audit entry belongs to;
/// members come with the parts that name them.
/// </summary>
public enum AuditComponent
{
    MessageTemplate,
    CredentialStoreHosts,
    Asset,
    BucketsManagement,
    Comment,
    CredentialStore,
    DataRetentionPolicy,
    DirectoryObjects,
    Environment,
    ExecutionMedia,
    Folder,
    Job,
    Library,
    License,
    Machine,
    Maintenance,
    Monitoring,
    OrganizationUnit,
    Package,
    PersonalWorkspaces,
    Process,
    Queue,
    Robot,
    Role,
    Schedule,
    Secret,
    Settings,
    Task,
    TaskCatalog,
    Tenant,
    Tenants,
    User,
    Webhooks,
}
