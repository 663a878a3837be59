namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    /// <summary>
    /// Type of the tag.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum TagType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Label")]
        Label = 0,
        [System.Runtime.Serialization.EnumMember(Value = @"KeyValue")]
        KeyValue = 1,
    }
}
