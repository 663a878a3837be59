/*
 * Contract that returns designer form styles for an activity string.
 */
using UiPath.Form.ActivityLibrary.Contracts;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormStyles
    {
        FormStyle GetDesignerStyles(string activity);
    }
}
