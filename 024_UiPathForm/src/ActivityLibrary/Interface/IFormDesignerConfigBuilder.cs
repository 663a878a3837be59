/*
 * Contract for producing form-designer configuration JSON and the form.io localization strings.
 */
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormDesignerConfigBuilder
    {
        string GenerateConfigJson(FormDesignOptions formDesignOptions);
        string GetFormioLocalizationResource();
    }
}
