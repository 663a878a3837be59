namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum Status
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Scheduled")]
        Scheduled = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"Completed")]
        Completed = 1,
    }
}
