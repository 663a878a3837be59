using System.Windows.Controls;
using UiPath.Callout.CalloutForm;

namespace UiPath.Callout.Interface
{
    /// <summary>
    /// Contract used by the host; only FormResult is exposed here, other events need the concrete
    /// view.
    /// </summary>
    public interface IFormView
    {
        event FormResultHandler FormResult;

        event ThemeAppliedHandler ThemeApplied;

        event System.EventHandler FormLoaded, FirstLoadDone, FormLoading;

        void LoadForm(string formSchema, FormViewStyles formStyles, string inputDataJson, string inputDropdownData = "", string formioI18nstrings = null);

        /// <summary>
        /// Uses default styles, with no dropdown data and no translation strings.
        /// </summary>
        void LoadForm(string formSchema, string inputDataJson);

        /// <summary>
        /// Method to return a UI User Control context to the host application to embed
        /// </summary>
        Control GetUiContent(double width, double height);
    }
}
