/*
 * Holds the SAP settings read from server configuration (row-matching rules and selectors for
 * Fiori and WebGui tables) plus small data holders for framework info and table cells.
 */
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Models
{
    internal record SapConfiguration
    {
        public SapMatchData[] MatchData { get; set; }
        public SAPFioriTableConfig FioriTableConfig { get; set; }
        /// <summary>
        /// Unlike FioriTableConfig, this defaults to an instance, so the WebGui selectors keep
        /// their built-in values when the source omits the section.
        /// </summary>
        public SAPWebGuiTableConfig WebGuiTableConfig { get; set; } = new SAPWebGuiTableConfig();
        
    }


    internal class SAPWebGuiTableConfig
    {
        /// <summary>
        /// Each template carries a {0} placeholder, so it must be filled in before it can be used
        /// as a selector.
        /// </summary>
        public string[] CreateRowSelectorTemplates { get; set; } = new[] {"<webctrl sapweb-id='{0}/*ROW_INSERT' />"};

        public string TableSelectorTemplate { get; set; } = "<webctrl sapweb-id='{0}' />"; 
        public string[] SelectionCellSelectors { get; set; } = new[] {"<webctrl aria-role='rowheader' />"};
    }

    internal class SAPFioriTableConfig
    {
        /// <summary>
        /// Both arrays default to null, which the Fiori table execution treats as having no
        /// selectors.
        /// </summary>
        public string[] CreateRowSelectors { get; set; }
        public string[] OpenMoreSelectors { get; set; }
    }

    internal class SAPFrameworkInfo: IDOMFrameworkInfo
    {
        public string RawElementType { get; init; }
        public SapAttributeMatching Matching { get; set; }
    }

    internal class SAPTableFrameworkInfo : IDOMFrameworkInfo
    {
        public DOMTableData TableData { get; set; }
    }
   
    internal record SapMatchData
    {

        public SAPVariant Variant { get; set; }
        /// <summary>
        /// Read and written by Newtonsoft under the JSON name attributeName instead of the property
        /// name.
        /// </summary>
        [JsonProperty("attributeName")]
        public string TypeAttributeName { get; set; }
        public SapAttributeMatching[] MatchingAttributes { get; set; }
        public string[] LabelAttributeValues { get; set; }
        public string[] HideFieldTypes { get; set; }
    }

    internal class SAPTableCell
    {
        public WebElementData Cell { get; set; }
        public int Column { get; set; }
        public int Row { get; set; }
    }
}
