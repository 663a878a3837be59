/*
 * Declares the expression assistants for PowerPoint child activities. Each one names its activity
 * type, a localized caption and the link property "Presentation". GenericNameExpressionAssistant
 * returns that property name as the symbol when the context is exactly that activity and the
 * requested type is supported. The shared base fixes the symbol type to PresentationDummyType and
 * sets the linked-item icon. Assistants without an override accept only string properties; others
 * widen the list to include int, and one replaces it with int alone.
 */
using System;
using System.Collections.Generic;
using UiPath.Presentations.Activities.Design.Services;

namespace UiPath.Presentations.Activities.Design.Descriptors
{
    internal class InsertTextInPresentationAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.InsertText_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(InsertTextInPresentation);

        /// <summary>
        /// Accepts int as well as string properties, so the symbol is also offered for numeric
        /// fields of this activity.
        /// </summary>
        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    /// <summary>
    /// Has no SupportedPropertyTypes override, so only string properties get the symbol.
    /// </summary>
    internal class InsertSlideAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.InsertSlide_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(InsertSlide);
    }

    internal class DeleteSlideAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.DeleteSlide_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(DeleteSlide);

        /// <summary>
        /// Replaces the default list: only int properties are offered the symbol, and string ones
        /// are not.
        /// </summary>
        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(int) };
    }

    /// <summary>
    /// Like InsertText, offers the symbol for both string and int properties.
    /// </summary>
    internal class InsertFileAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.InsertFile_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(InsertFile);

        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    internal class ReplaceShapeWithMediaAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.ReplaceShapeWithMedia_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(ReplaceShapeWithMedia);

        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    /// <summary>
    /// Accepts both string and int property types.
    /// </summary>
    internal class ReplaceShapeWithDataTableAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.ReplaceShapeWithDataTable_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(ReplaceShapeWithDataTable);

        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    /// <summary>
    /// Accepts both string and int property types, unlike SavePresentationAsPdf and RunMacro.
    /// </summary>
    internal class FormatSlideContentAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.FormatSlideContent_PresentationName;
        protected override Type AssociatedType { get; } = typeof(FormatSlideContent);

        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    internal class PasteIntoSlideAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.PasteIntoSlide_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(PasteIntoSlide);

        protected override List<Type> SupportedPropertyTypes { get; } = new List<Type>() { typeof(string), typeof(int) };
    }

    /// <summary>
    /// Keeps the string-only default list.
    /// </summary>
    internal class SavePresentationAsPdfAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.SavePresentationAsPdf_PresentationDisplayName;
        protected override Type AssociatedType { get; } = typeof(SavePresentationAsPdf);
    }

    /// <summary>
    /// Keeps the string-only default list, so int properties of RunMacro get no symbol.
    /// </summary>
    internal class RunMacroAssistant : PowerPointChildActivityAssistant
    {
        public override string LinkPropertyName { get; } = "Presentation";
        public override string Caption { get; } = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities.RunMacro_PresentationName;
        protected override Type AssociatedType { get; } = typeof(RunMacro);
    }

    /// <summary>
    /// Common settings for every child-activity assistant; subclasses add only the link name,
    /// caption, associated type and an optional type list.
    /// </summary>
    internal abstract class PowerPointChildActivityAssistant : GenericNameExpressionAssistant
    {
        public override Type SymbolType { get; } = typeof(PresentationDummyType);
        public override string IconBrushUri { get; } = PresentationsIconsMapper.PowerPointLinkedItemIcon;
        /// <summary>
        /// Has no initializer, so ScopeDepth is 0 for every child assistant.
        /// </summary>
        public override int ScopeDepth { get; }
    }
}
