/*
 * Describes one page element as reported by the extractData script inside the Elements array of
 * DOMWebData. Json.NET maps the script's short JSON keys onto readable properties through
 * JsonProperty. Flags arrive as integers and are read through bool properties that are true only
 * for exactly 1. Further properties hold richer data such as the UI node, a region rectangle, the
 * element type, links to other element records and an extracted table. GetFeatures and
 * GetFrameworkElementProperties turn raw fields into typed values, and ToString gives a short
 * debug line.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Drawing;
using System;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class WebElementData
    {
        [JsonProperty("cId")]
        public string ElementExtractionId { get; set; }
        [JsonProperty("pId")]
        public string ParentElementExtractionId { get; set; }
        [JsonProperty("aId")]
        public string AutomationId { get; set; }
        public string Tag { get; set; }
        public string Type { get; set; }
        public string Class { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Integer flags like this one are read through the Is... properties below, which compare
        /// with 1, so 0, 2 or -1 all read as false.
        /// </summary>
        [JsonProperty("selected")]
        public int Selected { get; set; }
        [JsonProperty("role")]
        public string AriaRole { get; set; }
        [JsonProperty("text")]
        public string InnerText { get; set; }
        [JsonProperty("placeholder")]
        public string Placeholder { get; set; }
        [JsonProperty("pText")]
        public string ParentInnerText { get; set; }
        [JsonProperty("editable")]
        public int Editable { get; set; }
        [JsonProperty("leaf")]
        public int Leaf { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("eSize")]
        public int EmptySize { get; set; }
        [JsonProperty("hidden")]
        public int Hidden { get; set; }
        [JsonProperty("hiddenTxt")]
        public int HiddenText { get; set; }
        [JsonProperty("multiple")]
        public int MultiSelect { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("for")]
        public string For { get; set; }
        [JsonProperty("labelledBy")]
        public string AriaLabelledBy { get; set; }
        [JsonProperty("aLabel")]
        public string AriaLabel { get; set; }
        [JsonProperty("aControls")]
        public string AriaControls { get; set; }
        [JsonProperty("value")]
        public string InputValue { get; set; }
        /// <summary>
        /// All options arrive as one string, not as an array.
        /// </summary>
        [JsonProperty("options")]
        public string OptionsAsString { get; set; }
        [JsonProperty("min")]
        public string MinDate { get; set; }
        [JsonProperty("max")]
        public string MaxDate { get; set; }
        /// <summary>
        /// A string flag: IsValidDateByValue is true only for exactly "1", so "true" gives false.
        /// </summary>
        [JsonProperty("validDate")]
        public string ValidDateByValue { get; set; }
        [JsonProperty("root")]
        public int Root { get; set; }
        [JsonProperty("txtNode")]
        public int TextNode { get; set; }
        [JsonProperty("txtNodePos")]
        public string TextNodePos { get; set; }
        [JsonProperty("icHash")]
        public string IconHash { get; set; }
        /// <summary>
        /// Cast unchanged to DOMFeatures by GetFeatures.
        /// </summary>
        [JsonProperty("features")]
        public int Features { get; set; }
        [JsonProperty("fVariant")]
        public int FrameworkVariant { get; set; }
        /// <summary>
        /// Typed as object so any JSON shape fits; Json.NET stores a JSON object here as a JObject,
        /// which GetFrameworkElementProperties converts.
        /// </summary>
        [JsonProperty("fElProps")]
        public object FrameworkElementProperties { get; set; }
        [JsonProperty("attributes")]
        public string[] Attributes { get; set; }
        
        /// <summary>
        /// Starts at -1 and keeps that value when the JSON has no tabIndex key, since Json.NET
        /// leaves absent properties untouched.
        /// </summary>
        [JsonProperty("tabIndex")]
        public int TabIndex { get; set; } = -1;

        public DateTimeType DateTimeType { get; set; }
        public DateTimeComponentType DateTimeComponentType { get; set; }

        public IUiNodeX Node { get; set; }
        public Rectangle AbsoluteRegion { get; set; }
        public UIElementType ElementType { get; set; }
        public ElementTypeSource ElementTypeSource { get; set; }
        public IDOMFrameworkInfo FrameworkInfo { get; set; }
        public DOMAutoAnchor AutoAnchor { get; set; }
        public WebElementData ContainedByInputElement { get; set; }
        public WebElementData IsRepresentedBy { get; set; }
        public DataTable ExtractedTable { get; set; }
        public string DateFormat { get; set; }
        public int ExecutionPriority { get; set; }

        public bool IsUsedAsAnchor { get; set; }

        public bool IsUsedByContainer { get; set; }

        public bool IsLeaf => Leaf == 1;
        public bool IsContentEditable => Editable == 1;
        public bool IsEmptySize => EmptySize == 1;
        public bool IsHidden => Hidden == 1;
        public bool IsMultiSelect => MultiSelect == 1;
        /// <summary>
        /// An element whose size is its own: one the script did not flag as empty-sized.
        /// </summary>
        public bool IsStandardSize => !IsEmptySize;
        /// <summary>
        /// A listbox by role, or a select that shows its options as a list (multiple).
        /// </summary>
        public bool IsListbox => "listbox".Equals(AriaRole, StringComparison.OrdinalIgnoreCase) || "select".Equals(Tag, StringComparison.OrdinalIgnoreCase) && IsMultiSelect;
        public bool IsValidDateByValue => "1".Equals(ValidDateByValue);
        public bool IsSelected => Selected == 1;
        public bool IsRoot => Root == 1;
        public bool IsTextNode => TextNode == 1;
        public bool ContainsHiddenText => HiddenText == 1;
        public ClickPointInfo ClickPointInfo { get; set; }

        /// <summary>
        /// Casts without checking the value against the defined DOMFeatures members.
        /// </summary>
        public DOMFeatures GetFeatures()
        {
            return (DOMFeatures)Features;
        }

        /// <summary>
        /// Returns default(T) when the property is null or is not a JObject, for example a JSON
        /// array or a number. Otherwise Json.NET's ToObject maps the object's keys onto T.
        /// </summary>
        public T GetFrameworkElementProperties<T>()
        {
            var properties = FrameworkElementProperties as JObject;
            if (properties == null)
                return default(T);
            return properties.ToObject<T>();
        }

        /// <summary>
        /// An id with no underscore is shown whole, because LastIndexOf returns -1 and Substring
        /// then starts at 0.
        /// </summary>
        public override string ToString()
        {
            // Shows only the text after the last underscore of the extraction id. For example,
            // "s1_42" is shown as "42". Attributes are joined with commas, and an empty array
            // shows as empty.
            return $"ElementExtractionId={ElementExtractionId.Substring(ElementExtractionId.LastIndexOf('_') + 1)}, " +
                $"ElType={ElementType}, Tag={Tag}, Type={Type}, IsLeaf={IsLeaf}, IsEditable={IsContentEditable}, IsEmptySize={IsEmptySize}, InnerText={InnerText}, Attributes={(Attributes == null ? null : string.Join(", ", Attributes))}";
        }
    }
}
