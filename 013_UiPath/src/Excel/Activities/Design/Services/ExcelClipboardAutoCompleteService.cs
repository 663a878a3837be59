/*
 * Offers clipboard copy and paste entries for range-reference properties in the designer. The
 * autocomplete type must be AutoCompleteService itself, and targetType must be set. The public
 * GetOptions validates its input and hands off to a private overload. That overload reads the
 * ModelProperty stored under the "ModelPropertyKey" context entry and yields an entry for each
 * clipboard metadata key found on it. No expression tool is provided.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.ApiRegistration;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Extensions;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Windows;
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Autocomplete service for Excel related properties
    /// </summary>
    internal class ExcelClipboardAutoCompleteService : AutoCompleteService
    {
        internal const string ClipboardToIconName = "ClipboardToIcon";
        internal const string ClipboardFromIconName = "ClipboardFromIcon";

        public override IEnumerable<AutoCompleteOption> GetOptions(Type autocompleteType, Dictionary<string, object> context, Type targetType, string memberName, params object[] memberNameArguments)
        {
            if (autocompleteType == null)
                throw new ArgumentNullException(nameof(autocompleteType));

            if (!IsTypeSupported(autocompleteType))
                throw new NotSupportedException($"Autocomplete type {autocompleteType} is not supported");

            // Options are chosen by target type, so without one there is nothing to offer.
            if (targetType == null )
            {
                return Enumerable.Empty<AutoCompleteOption>();
            }

            return GetOptions(targetType, context);
        }

        public override bool HasExpressionToolForType(Type autocompleteType)
        {
            return false;
        }

        public override bool IsTypeSupported(Type autocompleteType)
        {
            // Only the AutoCompleteService type itself is accepted, never a derived type, because
            // this is an equality check.
            return autocompleteType == typeof(AutoCompleteService);
        }

        /// <summary>
        /// Returns null because this service has no external expression tool to open.
        /// </summary>
        public override ExternalExpressionTool OpenExpressionTool(
            Type autocompleteType,
            Dictionary<string, object> context,
            Type targetType)
        {
            return null;
        }

        public override bool HasStudioSupport()
        {
            return true;
        }

        /// <summary>
        /// Returns empty when the context has no "ModelPropertyKey" entry, when that entry is not a
        /// ModelProperty, or when the target cannot read a range.
        /// </summary>
        private IEnumerable<AutoCompleteOption> GetOptions(Type targetType, Dictionary<string, object> context)
        {
            IEnumerable<AutoCompleteOption> autoCompleteOptions = Enumerable.Empty<AutoCompleteOption>();

            if(!context.TryGetValue("ModelPropertyKey", out var modelPropertyParam))
            {
                return autoCompleteOptions;
            }

            if (!(modelPropertyParam is ModelProperty property))
            {
                return autoCompleteOptions;
            }

            // Targets assignable to IReadRangeRef are the only ones that get clipboard options.
            if (typeof(IReadRangeRef).IsAssignableFrom(targetType))
            {
                autoCompleteOptions = GetRangeOptions(property);                
            }

            return autoCompleteOptions;
        }

        /// <summary>
        /// Lazy iterator yielding zero, one or two options with the same expression. The copy entry
        /// is typed IReadWriteRangeRef and the paste entry IReadRangeRef, and they also differ in
        /// label and icon.
        /// </summary>
        private IEnumerable<AutoCompleteOption> GetRangeOptions(ModelProperty property)
        {
            if (AllowsCopyToClipboard(property))
            {
                yield return new AutoCompleteOption
                {
                    ExpressionType = typeof(IReadWriteRangeRef),
                    Expression = "ExcelClipboardX.Value",
                    Label = UiPath_Excel_Activities_Design.Clipboard_ToText,
                    IconBrushUri = ExcelIconsMapper.GetUriForIcon(ClipboardToIconName)
                };
            }

            if (AllowsPasteFromClipboard(property))
            {
                yield return new AutoCompleteOption
                {
                    ExpressionType = typeof(IReadRangeRef),
                    Expression = "ExcelClipboardX.Value",
                    Label = UiPath_Excel_Activities_Design.Clipboard_FromText,
                    IconBrushUri = ExcelIconsMapper.GetUriForIcon(ClipboardFromIconName)
                };
            }
        }

        /// <summary>
        /// Copy is offered only when the property carries metadata under this key; paste below
        /// checks a separate key, so a property may allow either or both.
        /// </summary>
        private static bool AllowsCopyToClipboard(ModelProperty property)
        {
            return property.HasMetadataAttributeWithKey("ExcelAllowCopyToClipboardMetadataKey");
        }

        private static bool AllowsPasteFromClipboard(ModelProperty property)
        {
            return property.HasMetadataAttributeWithKey("ExcelAllowPasteFromClipboardMetadataKey");
        }
    }
}
