using System.Drawing;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using UiPath.UIAutomationNext.Extensions;

#nullable enable

namespace UiPath.Semantic.Activities.Contracts.Models
{
    /// <summary>
    /// Result of one extraction. RawDOM holds the extractor's schema and is what click and
    /// set-value read back.
    /// </summary>
    public class DOM
    {
        /// <summary>
        /// A fresh GUID per instance, so two extractions of the same page never share an Id.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString();
        
        public object? RawDOM { get; init; }

        public DOMElement[]? Elements { get; init; }

        /// <summary>
        /// Page's url - is null if the source element is not in a browser
        /// </summary>
        public string? Url { get; init; }

        /// <summary>
        /// Title of the webpage or window that holds the source element
        /// </summary>
        public string? Title { get; init; }
    }

    public class DOMElement
    {
        /// <summary>
        /// Internal node object, not to be used outside of this library. Can be used with UIAutomationNext library
        /// </summary>
        [JsonIgnore]
        public UiPath.UIAutomationNext.Contracts.IUiNodeX? Node { get; set; }

        /// <summary>
        /// Id that should be used when attempting to execute a click/set value.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Id of the parent element from the same extraction.
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// Extraction id reported by the underlying DOM element, distinct from Id.
        /// </summary>
        public string? DOMId { get; set; }

        /// <summary>
        /// SDK object that can be used to execute this element in the Driver.
        /// </summary>
        public string? DriverId => Node?.AsDriver()?.SerializeNode();

        /// <summary>
        /// The element-type as determined by the current extraction context. This can be an UIElment or not.
        /// </summary>
        public UIAutomationNext.Enums.UIElementType ElementType { get; set; }
        
        /// <summary>
        /// The source where the element type has been determined from
        /// </summary>
        public UiPath.Semantic.Activities.Models.ElementTypeSource ElementTypeSource { get; set; }
        
        /// <summary>
        /// Text within the DOM element
        /// </summary>
        public string? Text { get; set; }

        /// <summary>
        /// Value associated with the DOM element (eg. for input fields)
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// Display area in pixels within the viewport
        /// </summary>
        public Rectangle Area { get; set; }

        /// <summary>
        /// DOM element's attributes
        /// </summary>
        public Dictionary<string, string?>? Attributes { get; set; }
        
        /// <summary>
        /// The semantic anchor for this DOM element
        /// </summary>
        public DOMElement? Anchor { get; set; }
        
        /// <summary>
        /// The visual anchor for this DOM element
        /// </summary>
        public string? TextAnchor { get; set; }
        
        /// <summary>
        /// Gets the text representing the element's anchor, with prio for the semantic one
        /// </summary>
        [JsonIgnore]
        public string? AnchorAsText => Anchor?.Text ?? TextAnchor;

        /// <summary>
        /// Whether the underlying DOM element is a text node.
        /// </summary>
        public bool IsTextNode { get; set; }

        public override string ToString() => $"ElementType={ElementType}, Anchor=[{AnchorAsText}], Text=[{Text}], Value=[{Value}]";
    }

    public class ExtractOptions
    {
        /// <summary>
        /// Required by extraction; null or whitespace makes it throw.
        /// </summary>
        public string? Consumer { get; init; }

        /// <summary>
        /// Null means keep the current system setting.
        /// </summary>
        public bool? EnableWebView2 { get; init; }

        /// <summary>
        /// Also enables geometric anchors.
        /// </summary>
        public bool EnableAutoAnchors { get; init; } = true;

        /// <summary>
        /// Controls both the screenshot and CV element detection.
        /// </summary>
        public bool EnableCV { get; init; } = true;
        /// <summary>
        /// Maps to DOM relation anchors in the extraction settings.
        /// </summary>
        public bool EnableCVAnchors { get; init; } = true;
        
        /// <summary>
        /// Attribute names collected for web elements; defaults to tag, type and class.
        /// </summary>
        public string[]? WebAttributes { get; init; } = new[] { "tag", "type", "class" };

        public bool EnableGroups { get; init; } = true;
    }
}
