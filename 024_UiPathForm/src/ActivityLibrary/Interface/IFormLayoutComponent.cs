/*
 * Contract for layouts that wrap already-built component JSON.
 */
namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormLayoutComponent
    {
        string GetSchema(string label, string key, string componentsJson, bool hideLabel);
    }
}
