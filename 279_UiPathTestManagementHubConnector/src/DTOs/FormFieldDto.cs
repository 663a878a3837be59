/*
 * Describes one field of a connector configuration form for JSON. It carries the key, label, where
 * the field shows, whether it is mandatory or editable, the default value, the value type and the
 * allowed values. The two convenience constructors map their own parameter names onto the first
 * one. The Set methods change a field after construction and return the same instance, so calls
 * chain.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using StringEnumConverter = Newtonsoft.Json.Converters.StringEnumConverter;
using System.Globalization;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs
{
    public class FormFieldDto
    {
        public string Key { get; private set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; private set; }

        [JsonProperty("isMandatory")]
        public bool IsMandatory { get; private set; }

        [JsonProperty("showInHeader")]
        public bool ShowInHeader { get; private set; }

        [JsonProperty("showInOverview")]
        public bool ShowInOverview { get; private set; }

        [JsonProperty("showInEditor")]
        public bool ShowInEditor { get; private set; }

        [JsonProperty("defaultValue")]
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Computed on each read from DefaultValue. It is null when there is no default. For an
        /// enum default it is the member name, because SetValue already stores the name.
        /// </summary>
        [JsonProperty("defaultValueAsString")]
        public string DefaultValueAsString => DefaultValue?.ToString();


        [JsonProperty("valueType")]
        public string ValueType { get; private set; }

        [JsonProperty("possibleValues")]
        public string[] PossibleValues { get; private set; }
        /// <summary>
        /// Set only by the constructor. ValueType holds the title-cased name of the same value.
        /// </summary>
        public FormFieldValueType FormFieldValueType { get; }

        public int DisplayOrder { get; set; }
        public bool Editable { get; private set; }

        [JsonProperty("possibleKeyValues")]
        public List<List<string>> PossibleKeyValues { get; private set; }

        /// <summary>
        /// True when a change of this field makes the client lay the form out anew.
        /// </summary>
        [JsonProperty("triggersLayoutRefresh")]
        public bool TriggersLayoutRefresh { get; private set; }
     
        public FormFieldDto(
            string key,
            string displayName,
            bool showInHeader,
            bool showInOverview,
            bool showInEditor,
            bool isMandatory,
            object defaultValue,
            FormFieldValueType valueType,
            string[] possibleValues = null,
            bool editable = true
        )
        {
            Key = key;
            DisplayName = displayName;
            ShowInHeader = showInHeader;
            ShowInOverview = showInOverview;
            ShowInEditor = showInEditor;
            IsMandatory = isMandatory;
            // Goes through SetValue, so an enum default is stored by its member name rather than
            // as the enum value.
            SetValue(defaultValue);
            FormFieldValueType = valueType;
            // ToTitleCase upper-cases the first letter of each word, so a name like "boolean"
            // becomes "Boolean". An undefined enum value makes GetName return null, which
            // ToTitleCase rejects with an exception.
            ValueType = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(System.Enum.GetName(typeof(FormFieldValueType), valueType));
            PossibleValues = possibleValues;
            Editable = editable;
        }

        /// <summary>
        /// Form of the connectors that name a field by whether it is required, visible and enabled;
        /// a field without a type holds a string.
        /// </summary>
        public FormFieldDto(string key, string displayName, bool isRequired = false, bool isVisible = true, bool isEnabled = true,
            bool showInHeader = false, object defaultValue = null, FormFieldValueType? type = null, string[] options = null)
            : this(key, displayName, showInHeader, isVisible, isEnabled, isRequired, defaultValue, type ?? FormFieldValueType.String, options)
        {
        }

        /// <summary>
        /// Form of the connectors whose fields may redraw the form: a visible field shows in the
        /// overview and the editor.
        /// </summary>
        public FormFieldDto(string key, string displayName, bool triggersLayoutRefresh, FormFieldValueType formFieldValueType = FormFieldValueType.String,
            bool isRequired = false, bool isEditable = true, bool isVisible = true, object defaultValue = null)
            : this(key, displayName, false, isVisible, isVisible, isRequired, defaultValue, formFieldValueType, null, isEditable)
        {
            // Only this constructor sets TriggersLayoutRefresh; the other two leave it false. Here
            // showInHeader is always false, and isVisible drives both showInOverview and
            // showInEditor.
            TriggersLayoutRefresh = triggersLayoutRefresh;
        }

        /// <summary>
        /// Enum values are turned into their member name, so JSON carries a string. Any other
        /// value, including null, is stored as given.
        /// </summary>
        public FormFieldDto SetValue(object value)
        {
            if (value is System.Enum)
            {
                DefaultValue = System.Enum.GetName(value.GetType(), value);
            }
            else
            {
                DefaultValue = value;
            }
            return this;
        }

        /// <summary>
        /// Used in chains such as new
        /// FormFieldDto(...).SetDisplayOrder(2).SetShowInOverview(false). DisplayOrder is 0 until
        /// set.
        /// </summary>
        public FormFieldDto SetDisplayOrder(int displayOrder)
        {
            DisplayOrder = displayOrder;
            return this;
        }

        public FormFieldDto SetPossibleValues(string[] possibleValues)
        {
            PossibleValues = possibleValues;
            return this;
        }

        public FormFieldDto SetPossibleKeyValues(List<List<string>> possibleKeyValues)
        {
            PossibleKeyValues = possibleKeyValues;
            return this;
        }

        public FormFieldDto SetShowInOverview(bool showInOverview)
        {
            ShowInOverview = showInOverview;
            return this;
        }
    }
}
