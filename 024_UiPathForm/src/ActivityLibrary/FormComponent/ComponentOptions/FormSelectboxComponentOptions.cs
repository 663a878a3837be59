/*
 * Marker options: passing an instance makes FormioComponentFactory return a select-boxes component
 * whatever the type.
 */
namespace UiPath.Form.ActivityLibrary.FormComponent.ComponentOptions
{
    public class FormSelectboxComponentOptions : FormComponentOptions
    {
    }
}
