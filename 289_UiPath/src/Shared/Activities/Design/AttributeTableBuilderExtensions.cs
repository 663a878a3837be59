using System;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;

namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// Registration helpers of designer metadata. The "ForProfile" forms take the Business profile's value first
    /// and the Development profile's value second.
    /// </summary>
    internal static class AttributeTableBuilderExtensions
    {
        public static void AddDesigner<TActivity, TDesigner>(this AttributeTableBuilder builder) =>
            builder.AddCustomAttributes(typeof(TActivity), new DesignerAttribute(typeof(TDesigner)));

        public static void AddDisplayName<TActivity>(this AttributeTableBuilder builder, string displayName) =>
            builder.AddCustomAttributes(typeof(TActivity), new DisplayNameAttribute(displayName));

        public static void AddDescription<TActivity>(this AttributeTableBuilder builder, string description) =>
            builder.AddCustomAttributes(typeof(TActivity), new DescriptionAttribute(description));

        public static void AddCustomAttribute<TActivity>(this AttributeTableBuilder builder, Attribute attribute) =>
            builder.AddCustomAttributes(typeof(TActivity), attribute);

        public static void AddDesignerForProfile<TActivity>(this AttributeTableBuilder builder, string profile, Type businessDesigner, Type developmentDesigner) =>
            builder.AddCustomAttributes(typeof(TActivity), new DesignerAttribute(ForProfile(profile, businessDesigner, developmentDesigner)));

        public static void AddCategoryForProfile<TActivity>(this AttributeTableBuilder builder, string profile, string businessCategory, string developmentCategory) =>
            builder.AddCustomAttributes(typeof(TActivity), new CategoryAttribute(ForProfile(profile, businessCategory, developmentCategory)));

        public static void AddDisplayNameForProfile<TActivity>(this AttributeTableBuilder builder, string profile, string businessName, string developmentName) =>
            builder.AddDisplayName<TActivity>(ForProfile(profile, businessName, developmentName));

        /// <summary>
        /// The shared property editors of an activity's properties. The editors themselves (the enum property
        /// editor and its services) are part 291's, which is not built and needs this part: until then no editor
        /// is registered and the designer's own editors are used.
        /// </summary>
        public static void AddDefaultEditors(this AttributeTableBuilder builder, Type activityType)
        {
        }

        private static T ForProfile<T>(string profile, T business, T development) =>
            profile == StudioProfileKeys.Business ? business : development;
    }
}
