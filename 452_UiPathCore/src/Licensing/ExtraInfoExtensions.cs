using System.Reflection;

namespace UiPath.Core.Licensing
{
    /// <summary>Reads the <see cref="ExtraInfoAttribute"/> of an error code or a permission.</summary>
    public static class ExtraInfoExtensions
    {
        /// <summary>The message of the code, or null when it has none.</summary>
        public static string Description(this ErrorCode code)
        {
            return ExtraInfo(code)?.Description;
        }

        public static string FriendlyName(this Permission permission)
        {
            return ExtraInfo(permission)?.Description ?? permission.ToString();
        }

        /// <summary>The short id that the licence server knows the permission by.</summary>
        public static string Id(this Permission permission)
        {
            return ExtraInfo(permission)?.Id ?? permission.ToString();
        }

        static ExtraInfoAttribute ExtraInfo(object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<ExtraInfoAttribute>();
        }
    }
}
