/*
 * Schema generator choices; the default 0 names no member and is rejected by
 * FormDesignerConfigBuilderFactory.
 */
namespace UiPath.Form.ActivityLibrary
{
    public enum SchemaGeneratorType
    {
        formio = 1,
    }
}
