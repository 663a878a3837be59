/*
 * Describes one box drawn over a page image for one or more schema elements that share a
 * rectangle. The box keeps the identifiers of those elements and a highlight state that switches
 * its border and fill between a key or value color and a faded read-only color. It also carries
 * zoom and bring-into-view flags that the page view model sets.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using UiPath.Shared.Recorder.Services;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class BoundedSchemaItemViewModel : BoundedItemViewModel
    {
        /// <summary>
        /// Identifiers of the elements this box stands for; highlighting, zooming and containment
        /// checks match by these.
        /// </summary>
        private readonly ISet<string> _schemaElementIdentifiers;

        private readonly Color _fadedColor;
        private readonly Color _highlightedBackgroundColor;
        private readonly Color _highlightedBorderColor;

        private Color _borderColor;
        private Color _backgroundColor;

        private bool _isHighlighted;
        private bool _isZoomed;
        private bool _isBroughtIntoView;

        public BoundedSchemaItemViewModel(
            Rectangle bounds,
            bool isKey,
            IEnumerable<string> schemaElementIdentifiers
        )
            : base(bounds)
        {
            _schemaElementIdentifiers = schemaElementIdentifiers.ToSet();
            _fadedColor = SelectionElementColors.GetFillColor(SelectionElementColors.ReadOnly);
            // Key and table boxes use the target color and value boxes the anchor color; the fill
            // is derived from that border color.
            _highlightedBorderColor = isKey ? SelectionElementColors.Target : SelectionElementColors.Anchor;
            _highlightedBackgroundColor = SelectionElementColors.GetFillColor(_highlightedBorderColor);

            BorderThickness = new Thickness(2);
            // Set after the colors are chosen so the setter fills BackgroundColor and BorderColor;
            // the field starts false, so assigning true counts as a change and both colors get
            // their first values here.
            IsHighlighted = true;
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => SetIfChanged(value, ref _backgroundColor);
        }

        public Color BorderColor
        {
            get => _borderColor;
            set => SetIfChanged(value, ref _borderColor);
        }

        public Thickness BorderThickness { get; }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                // An unchanged value leaves the colors as they are.
                if (!SetIfChanged(value, ref _isHighlighted))
                {
                    return;
                }

                // Fill and border both take the same faded color when not highlighted, so a faded
                // box shows no separate outline color.
                BackgroundColor = _isHighlighted ? _highlightedBackgroundColor : _fadedColor;
                BorderColor = _isHighlighted ? _highlightedBorderColor : _fadedColor;
            }
        }

        public bool IsZoomed
        {
            get => _isZoomed;
            set => SetIfChanged(value, ref _isZoomed);
        }

        public bool IsBroughtIntoView
        {
            get => _isBroughtIntoView;
            set => SetIfChanged(value, ref _isBroughtIntoView);
        }

        public bool HasSchemaElement(string schemaElementIdentifier) =>
            _schemaElementIdentifiers.Contains(schemaElementIdentifier);

        public ISet<string> GetSchemaElementIdentifiers() => _schemaElementIdentifiers;
    }
}
