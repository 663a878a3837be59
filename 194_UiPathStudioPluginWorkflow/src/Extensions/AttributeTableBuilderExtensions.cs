/*
 * Extension methods on AttributeTableBuilder for registering DisplayName and Description
 * attributes, built in layers. The AddCustomAttribute overloads forward to AddCustomAttributes for
 * a type or a named member of it; AddDisplayName and AddDescription wrap a string in the matching
 * attribute and pass it down; the ForProfile variants choose between a business and a development
 * text from the profile key and call those helpers.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    internal static class AttributeTableBuilderExtensions
    {
        /// <summary>
        /// With no member name the attribute attaches to type T itself.
        /// </summary>
        public static void AddCustomAttribute<T>(this AttributeTableBuilder builder, Attribute attribute)
        {
            builder.AddCustomAttributes(typeof(T), attribute);
        }

        public static void AddCustomAttribute(this AttributeTableBuilder builder, Type type, Attribute attribute)
        {
            builder.AddCustomAttributes(type, attribute);
        }

        /// <summary>
        /// The attribute attaches to the member called memberName on T rather than to the type.
        /// </summary>
        public static void AddCustomAttribute<T>(this AttributeTableBuilder builder, string memberName, Attribute attribute)
        {
            builder.AddCustomAttributes(typeof(T), memberName, attribute);
        }

        public static void AddDisplayName<T>(this AttributeTableBuilder builder, string displayName)
        {
            builder.AddCustomAttribute<T>(new DisplayNameAttribute(displayName));
        }

        public static void AddDisplayName<T>(this AttributeTableBuilder builder, string memberName, string displayName)
        {
            builder.AddCustomAttribute<T>(memberName, new DisplayNameAttribute(displayName));
        }

        public static void AddDescription<T>(this AttributeTableBuilder builder, string description)
        {
            builder.AddCustomAttribute<T>(new DescriptionAttribute(description));
        }

        /// <summary>
        /// Type overload for callers that know the target type only at run time.
        /// </summary>
        public static void AddDescription(this AttributeTableBuilder builder, Type type, string description)
        {
            builder.AddCustomAttribute(type, new DescriptionAttribute(description));
        }

        public static void AddDescription<T>(this AttributeTableBuilder builder, string memberName, string description)
        {
            builder.AddCustomAttribute<T>(memberName, new DescriptionAttribute(description));
        }

        public static void AddDisplayNameForProfile<T>(this AttributeTableBuilder builder, IProfile profile, string businessName, string developmentName)
        {
            // Exact, case-sensitive match on "Business": a key of "business" or any other value,
            // null included, selects the development name. A null profile throws before either
            // branch runs.
            if (profile.ProfileKey == "Business")
            {
                builder.AddDisplayName<T>(businessName);
            }
            else
            {
                builder.AddDisplayName<T>(developmentName);
            }
        }

        public static void AddDisplayNameForProfile<T>(this AttributeTableBuilder builder, string memberName, IProfile profile, string businessName, string developmentName)
        {
            if (profile.ProfileKey == "Business")
            {
                builder.AddDisplayName<T>(memberName, businessName);
            }
            else
            {
                builder.AddDisplayName<T>(memberName, developmentName);
            }
        }

        public static void AddDescriptionForProfile(this AttributeTableBuilder builder, IProfile profile, Type type, string businessDescription, string developmentDescription)
        {
            if (profile.ProfileKey == "Business")
            {
                builder.AddDescription(type, businessDescription);
            }
            else
            {
                builder.AddDescription(type, developmentDescription);
            }
        }

        public static void AddDescriptionForProfile<T>(this AttributeTableBuilder builder, IProfile profile, string businessDescription, string developmentDescription)
        {
            if (profile.ProfileKey == "Business")
            {
                builder.AddDescription<T>(businessDescription);
            }
            else
            {
                builder.AddDescription<T>(developmentDescription);
            }
        }

        /// <summary>
        /// Both texts are optional here; when the chosen one is null nothing is added and the other
        /// text is not used in its place. Example: profile "Business" with only
        /// developmentDescription given adds no attribute.
        /// </summary>
        public static void AddDescriptionForProfile<T>(this AttributeTableBuilder builder, string memberName, IProfile profile, string businessDescription = null, string developmentDescription = null)
        {
            if (profile.ProfileKey == "Business")
            {
                if (businessDescription != null)
                    builder.AddDescription<T>(memberName, businessDescription);
            }
            else
            {
                if (developmentDescription != null)
                    builder.AddDescription<T>(memberName, developmentDescription);
            }
        }
    }
}
