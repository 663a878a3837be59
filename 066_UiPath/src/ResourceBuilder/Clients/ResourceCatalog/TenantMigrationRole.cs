namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TenantMigrationRole
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Source")]
        Source = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Destination")]
        Destination = 1,
    }
}
