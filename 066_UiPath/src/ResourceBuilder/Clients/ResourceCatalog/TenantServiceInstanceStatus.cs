namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TenantServiceInstanceStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Enabled")]
        Enabled = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Disabled")]
        Disabled = 1,
        [System.Runtime.Serialization.EnumMember(Value = @"Deleted")]
        Deleted = 2,
    }
}
