/*
 * Holds the string keys used to look up entries in a JSON object of form inputs and settings.
 * FormWindow reads the designOptions entry from the initial render data that FormServer receives,
 * and the other keys name the remaining entries of that object.
 */
namespace UiPath.Form.Host.Local
{
    public class FormDesignInputKeys
    {
        public const string SchemaKey = "schema";

        public const string FormDesignOptionsKey = "designOptions";

        public const string FormRenderOptionsKey = "renderOptions";

        public const string FormDataJsonKey = "data";

        public const string FormBuilderConfigKey = "builderConfig"; 

        public const string FormHeightKey = "formHeight";

        public const string FormWidthKey = "formWidth";

        public const string FormClickedActionKey = "actionClicked";

        public const string FormStylesKey = "formStyle";

        public const string FormThemeKey = "formTheme";

        public const string CultureInfo = "cultureInfo";

        public const string i18Formio = "i18Formio";
    }
}
